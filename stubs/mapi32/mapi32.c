/* Stand-in for MAPI32.DLL: the two exports the add-in calls. HrGetOneProp asks the object's
   IMAPIProp::GetProps (vtable slot 5) for one property; MAPIFreeBuffer frees what MAPI handed
   out (the stand-in Outlook's objects allocate with malloc). Build: see README. */
#include <stdint.h>
#include <stdlib.h>

typedef struct { uint32_t cValues; uint32_t aulPropTag[1]; } SPropTagArray;
typedef struct { uint32_t ulPropTag; uint32_t dwAlignPad; union { int32_t err; void *lpsz; int64_t li; } Value; } SPropValue;
typedef int32_t (*GetPropsFn)(void *self, SPropTagArray *tags, uint32_t flags, uint32_t *count, SPropValue **props);

#define PT_ERROR 0x000A

int32_t HrGetOneProp(void *prop, uint32_t tag, SPropValue **value)
{
    SPropTagArray tags = { 1, { tag } };
    uint32_t count = 0;
    SPropValue *props = NULL;
    GetPropsFn get_props = (GetPropsFn)(*(void ***)prop)[5];
    int32_t hr = get_props(prop, &tags, 0, &count, &props);
    *value = NULL;
    if (hr < 0)
        return hr;
    if ((props->ulPropTag & 0xFFFF) == PT_ERROR) {
        hr = props->Value.err;
        free(props);
        return hr;
    }
    *value = props;
    return 0;
}

uint32_t MAPIFreeBuffer(void *buffer)
{
    free(buffer);
    return 0;
}
