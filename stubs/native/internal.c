/* Stands in for the device's native plugin functions that src/ declares with [DllImport("__Internal")]
   (UtilityBinding, AppstoreBinding, AmazonS3Binding, CyteraBridge), built into lib__Internal.so.
   Strings returned to C# are malloc'ed: the marshaller frees them. A C# bool is a 4-byte int here. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

void UnitySendMessage(const char *obj, const char *method, const char *msg);

static char *copy_string(const char *s)
{
	char *r = malloc(strlen(s) + 1);
	strcpy(r, s);
	return r;
}

/* ---- UtilityBinding ---- */

/* The device id: this machine's id (/etc/machine-id) written as a UUID, else a random one; the same for the whole run. */
const char *_getUUID(void)
{
	static char uuid[37];
	if (!uuid[0]) {
		unsigned char b[16];
		char hex[33] = "";
		FILE *f = fopen("/etc/machine-id", "r");
		int ok = f && fscanf(f, "%32[0-9a-f]", hex) == 1 && strlen(hex) == 32;
		if (f)
			fclose(f);
		if (ok) {
			for (int i = 0; i < 16; i++)
				sscanf(hex + 2 * i, "%2hhx", &b[i]);
		} else {
			f = fopen("/dev/urandom", "rb");
			if (!f || fread(b, 1, 16, f) != 16)
				for (int i = 0; i < 16; i++)
					b[i] = (unsigned char)rand();
			if (f)
				fclose(f);
		}
		snprintf(uuid, sizeof uuid, "%02X%02X%02X%02X-%02X%02X-%02X%02X-%02X%02X-%02X%02X%02X%02X%02X%02X",
			b[0], b[1], b[2], b[3], b[4], b[5], b[6], b[7], b[8], b[9], b[10], b[11], b[12], b[13], b[14], b[15]);
	}
	return copy_string(uuid);
}

const char *_getBundleVersion(void)
{
	return copy_string("1.0");
}

/* The keychain: secrets by service and key, kept in memory for the run. */
struct secret {
	char *service, *key, *value;
	struct secret *next;
};
static struct secret *secrets;

static struct secret **find_secret(const char *service, const char *key)
{
	struct secret **p = &secrets;
	while (*p && (strcmp((*p)->service, service) || strcmp((*p)->key, key)))
		p = &(*p)->next;
	return p;
}

void _storePlayerSecret(const char *service, const char *key, const char *token)
{
	struct secret **p = find_secret(service, key);
	if (!*p) {
		*p = calloc(1, sizeof **p);
		(*p)->service = copy_string(service);
		(*p)->key = copy_string(key);
	} else
		free((*p)->value);
	(*p)->value = copy_string(token ? token : "");
}

/* NULL when nothing is stored under service and key. */
const char *_getPlayerSecret(const char *service, const char *key)
{
	struct secret *s = *find_secret(service, key);
	return s ? copy_string(s->value) : NULL;
}

void _deletePlayerSecret(const char *service, const char *key)
{
	struct secret **p = find_secret(service, key);
	struct secret *s = *p;
	if (!s)
		return;
	*p = s->next;
	free(s->service);
	free(s->key);
	free(s->value);
	free(s);
}

/* ---- AppstoreBinding: no store here, so nothing can be bought and no product list ever loads; the store answers
   the manager object as the device's does. ---- */

int _canMakePurchase(void) { return 0; }
int _productListLoaded(void) { return 0; }
void _loadProductList(const char *itemListJson) { UnitySendMessage("AppstoreManager", "productListRequestFailed", "The store is not available"); }
void _buyProduct(const char *appstoreItemJson) { UnitySendMessage("AppstoreManager", "purchaseFailed", "The store cannot make purchases"); }

/* ---- AmazonS3Binding: no cloud storage here; nothing is uploaded or restored. Posting the game state checks what an
   upload needs (credentials, a player key, a readable state file) and answers the binding's object, as the device does. ---- */

static char *s3_state_path;
static int s3_configured;

void _configureAmazonS3(const char *accessKey, const char *secretKey, const char *sessionToken, const char *bucketName, const char *gamestatePath)
{
	free(s3_state_path);
	s3_state_path = copy_string(gamestatePath ? gamestatePath : "");
	s3_configured = accessKey && *accessKey && secretKey && *secretKey && bucketName && *bucketName;
}

void _postGameStateOnS3(const char *playerKey)
{
	FILE *f = s3_configured && playerKey && *playerKey ? fopen(s3_state_path, "rb") : NULL;
	if (!f) {
		UnitySendMessage("AmazonS3Binding", "OnGameStatePostFailed", !s3_configured ? "S3 is not configured"
			: !playerKey || !*playerKey ? "No player key" : "The game state file cannot be read");
		return;
	}
	fclose(f);
	UnitySendMessage("AmazonS3Binding", "OnGameStatePostSuccess", "");
}

void _restoreGameStateFromS3(const char *playerKey) {}
void _postFileonS3(const char *accessKey, const char *secretKey, const char *sessionToken, const char *bucketName, const char *keyName, const char *filePath) {}

/* ---- CyteraBridge: measurement and ads; none shown here. ---- */

void _comScoreStart(void) {}
void _moreCyteraButtonPressed(void) {}
void _setMoPubKeywords(int age, int payer) {}
void _showMoPubMobileBanner(void) {}
void _showMoPubTabletBanner(void) {}
void _showMoPubMobileTileBanner(void) {}
void _showMoPubTabletTileBanner(void) {}
void _hideMoPubBanner(void) {}
void _loadPreGameMobileInterstitial(void) {}
void _loadPreGameTabletInterstitial(void) {}
void _loadPostGameMobileInterstitial(void) {}
void _loadPostGameTabletInterstitial(void) {}
void _showLoadedInterstitial(void) {}
