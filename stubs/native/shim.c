/* Stand-in for the iOS system libraries (libobjc, libSystem's ASL, CoreGraphics, UIKit, SockPuppetGizmo):
 * each entry point only forwards to a function that the managed stand-in (Xamarin.iOS) registers at start-up. */
#include <stdint.h>
#include <string.h>

static void *fn_objc_setAssociatedObject, *fn_objc_getAssociatedObject, *fn_method_setImplementation,
	*fn_method_getImplementation, *fn_class_getClassMethod, *fn_class_getInstanceMethod, *fn__UICreateScreenUIImage,
	*fn_CGFontRetain, *fn_CGDataProviderRetain, *fn_asl_new, *fn_asl_set_query, *fn_asl_search, *fn_asl_get,
	*fn_aslresponse_next, *fn_aslresponse_free, *fn_asl_free, *fn_SPGenerateViewHierarchyFromPlist;

static const struct { const char *name; void **slot; } slots [] = {
	{ "objc_setAssociatedObject", &fn_objc_setAssociatedObject },
	{ "objc_getAssociatedObject", &fn_objc_getAssociatedObject },
	{ "method_setImplementation", &fn_method_setImplementation },
	{ "method_getImplementation", &fn_method_getImplementation },
	{ "class_getClassMethod", &fn_class_getClassMethod },
	{ "class_getInstanceMethod", &fn_class_getInstanceMethod },
	{ "_UICreateScreenUIImage", &fn__UICreateScreenUIImage },
	{ "CGFontRetain", &fn_CGFontRetain },
	{ "CGDataProviderRetain", &fn_CGDataProviderRetain },
	{ "asl_new", &fn_asl_new },
	{ "asl_set_query", &fn_asl_set_query },
	{ "asl_search", &fn_asl_search },
	{ "asl_get", &fn_asl_get },
	{ "aslresponse_next", &fn_aslresponse_next },
	{ "aslresponse_free", &fn_aslresponse_free },
	{ "asl_free", &fn_asl_free },
	{ "SPGenerateViewHierarchyFromPlist", &fn_SPGenerateViewHierarchyFromPlist },
};

/* Returns 0 when the name is not one of the entry points above. */
int shim_register (const char *name, void *fn)
{
	for (size_t i = 0; i < sizeof (slots) / sizeof (slots [0]); i++) {
		if (strcmp (slots [i].name, name) == 0) {
			*slots [i].slot = fn;
			return 1;
		}
	}
	return 0;
}

typedef void *ptr;

void objc_setAssociatedObject (ptr obj, ptr key, ptr value, int policy)
{
	if (fn_objc_setAssociatedObject)
		((void (*) (ptr, ptr, ptr, int)) fn_objc_setAssociatedObject) (obj, key, value, policy);
}

ptr objc_getAssociatedObject (ptr obj, ptr key)
{
	return fn_objc_getAssociatedObject ? ((ptr (*) (ptr, ptr)) fn_objc_getAssociatedObject) (obj, key) : 0;
}

ptr method_setImplementation (ptr method, ptr imp)
{
	return fn_method_setImplementation ? ((ptr (*) (ptr, ptr)) fn_method_setImplementation) (method, imp) : 0;
}

ptr method_getImplementation (ptr method)
{
	return fn_method_getImplementation ? ((ptr (*) (ptr)) fn_method_getImplementation) (method) : 0;
}

ptr class_getClassMethod (ptr cls, ptr sel)
{
	return fn_class_getClassMethod ? ((ptr (*) (ptr, ptr)) fn_class_getClassMethod) (cls, sel) : 0;
}

ptr class_getInstanceMethod (ptr cls, ptr sel)
{
	return fn_class_getInstanceMethod ? ((ptr (*) (ptr, ptr)) fn_class_getInstanceMethod) (cls, sel) : 0;
}

ptr _UICreateScreenUIImage (void)
{
	return fn__UICreateScreenUIImage ? ((ptr (*) (void)) fn__UICreateScreenUIImage) () : 0;
}

ptr CGFontRetain (ptr font)
{
	return fn_CGFontRetain ? ((ptr (*) (ptr)) fn_CGFontRetain) (font) : 0;
}

ptr CGDataProviderRetain (ptr provider)
{
	return fn_CGDataProviderRetain ? ((ptr (*) (ptr)) fn_CGDataProviderRetain) (provider) : 0;
}

ptr asl_new (uint32_t type)
{
	return fn_asl_new ? ((ptr (*) (uint32_t)) fn_asl_new) (type) : 0;
}

void asl_set_query (ptr msg, const char *key, const char *value, uint32_t op)
{
	if (fn_asl_set_query)
		((void (*) (ptr, const char *, const char *, uint32_t)) fn_asl_set_query) (msg, key, value, op);
}

ptr asl_search (ptr client, ptr query)
{
	return fn_asl_search ? ((ptr (*) (ptr, ptr)) fn_asl_search) (client, query) : 0;
}

ptr asl_get (ptr msg, const char *key)
{
	return fn_asl_get ? ((ptr (*) (ptr, const char *)) fn_asl_get) (msg, key) : 0;
}

ptr aslresponse_next (ptr response)
{
	return fn_aslresponse_next ? ((ptr (*) (ptr)) fn_aslresponse_next) (response) : 0;
}

void aslresponse_free (ptr response)
{
	if (fn_aslresponse_free)
		((void (*) (ptr)) fn_aslresponse_free) (response);
}

void asl_free (ptr msg)
{
	if (fn_asl_free)
		((void (*) (ptr)) fn_asl_free) (msg);
}

ptr SPGenerateViewHierarchyFromPlist (ptr plist, ptr fileName, ptr unknown1, ptr rootControllerId, ptr unknown2, int64_t deviceVariant)
{
	return fn_SPGenerateViewHierarchyFromPlist
		? ((ptr (*) (ptr, ptr, ptr, ptr, ptr, int64_t)) fn_SPGenerateViewHierarchyFromPlist) (plist, fileName, unknown1, rootControllerId, unknown2, deviceVariant)
		: 0;
}
