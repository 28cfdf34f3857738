/* Stands in for the device's native plugin functions that src/ declares with [DllImport("__Internal")]
   (UtilityBinding, AppstoreBinding, AmazonS3Binding and the Amazon S3 storage it uploads to, CyteraBridge), built into lib__Internal.so.
   Strings returned to C# are malloc'ed: the marshaller frees them. A C# bool is a 4-byte int here. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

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

/* ---- AmazonS3Binding: stands in for Amazon S3 with a folder on this machine, GAME_STORAGE_PATH, by default "storage"
   beside the data folder (GAME_DATA_PATH, default ./data), so that another data folder (another device) finds what this
   one posted. An object is the file <folder>/<bucket>/<key>. Posting the game state copies the state file there under the
   player key, restoring copies it back; each answers the binding's object, as the device does. ---- */

static char *s3_state_path, *s3_bucket;
static int s3_configured;

/* The file of the object: <folder>/<bucket>/<key>, malloc'ed. */
static char *storage_path(const char *bucket, const char *key)
{
	const char *root = getenv("GAME_STORAGE_PATH"), *data = getenv("GAME_DATA_PATH");
	char *parent = copy_string(data && *data ? data : "data"), *slash, *path;
	size_t n = strlen(parent), size;
	while (n > 1 && parent[n - 1] == '/')
		parent[--n] = 0;
	slash = strrchr(parent, '/');
	if (slash)
		*slash = 0;
	else
		strcpy(parent, ".");
	size = strlen(root && *root ? root : parent) + strlen(bucket) + strlen(key) + 16;
	path = malloc(size);
	if (root && *root)
		snprintf(path, size, "%s/%s/%s", root, bucket, key);
	else
		snprintf(path, size, "%s/storage/%s/%s", parent, bucket, key);
	free(parent);
	return path;
}

/* Copies the file, making the folders of the copy: 1 when done, -1 when there is nothing to copy, 0 when it cannot be written. */
static int copy_file(const char *from, const char *to)
{
	char buffer[65536], *dir = copy_string(to);
	size_t n;
	int ok;
	FILE *in = fopen(from, "rb"), *out;
	if (!in) {
		free(dir);
		return -1;
	}
	for (char *p = *dir ? strchr(dir + 1, '/') : NULL; p; p = strchr(p + 1, '/')) {
		*p = 0;
		mkdir(dir, 0777);
		*p = '/';
	}
	free(dir);
	out = fopen(to, "wb");
	ok = out != NULL;
	while (ok && (n = fread(buffer, 1, sizeof buffer, in)) > 0)
		ok = fwrite(buffer, 1, n, out) == n;
	ok = ok && !ferror(in);
	fclose(in);
	if (out && fclose(out))
		ok = 0;
	return ok;
}

void _configureAmazonS3(const char *accessKey, const char *secretKey, const char *sessionToken, const char *bucketName, const char *gamestatePath)
{
	free(s3_state_path);
	free(s3_bucket);
	s3_state_path = copy_string(gamestatePath ? gamestatePath : "");
	s3_bucket = copy_string(bucketName ? bucketName : "");
	s3_configured = accessKey && *accessKey && secretKey && *secretKey && bucketName && *bucketName;
}

void _postGameStateOnS3(const char *playerKey)
{
	int copied = 0;
	if (s3_configured && playerKey && *playerKey) {
		char *to = storage_path(s3_bucket, playerKey);
		copied = copy_file(s3_state_path, to);
		free(to);
	}
	if (copied <= 0) {
		UnitySendMessage("AmazonS3Binding", "OnGameStatePostFailed", !s3_configured ? "S3 is not configured"
			: !playerKey || !*playerKey ? "No player key" : copied < 0 ? "The game state file cannot be read" : "The game state cannot be stored");
		return;
	}
	UnitySendMessage("AmazonS3Binding", "OnGameStatePostSuccess", "");
}

/* Copies what is kept under the player key over the game state file. */
void _restoreGameStateFromS3(const char *playerKey)
{
	int copied = 0;
	if (s3_configured && playerKey && *playerKey) {
		char *from = storage_path(s3_bucket, playerKey);
		copied = copy_file(from, s3_state_path);
		free(from);
	}
	if (copied <= 0) {
		UnitySendMessage("AmazonS3Binding", "OnGameStateRestoreFailed", !s3_configured ? "S3 is not configured"
			: !playerKey || !*playerKey ? "No player key" : copied < 0 ? "Nothing is kept for this player key" : "The game state file cannot be written");
		return;
	}
	UnitySendMessage("AmazonS3Binding", "OnGameStateRestoreSuccess", "");
}

/* Copies the file under the key; the answer carries the file path. */
void _postFileonS3(const char *accessKey, const char *secretKey, const char *sessionToken, const char *bucketName, const char *keyName, const char *filePath)
{
	int copied = 0;
	if (accessKey && *accessKey && secretKey && *secretKey && bucketName && *bucketName && keyName && *keyName && filePath) {
		char *to = storage_path(bucketName, keyName);
		copied = copy_file(filePath, to);
		free(to);
	}
	UnitySendMessage("AmazonS3Binding", copied > 0 ? "OnFileUploadCompleted" : "OnFileUploadFailed", filePath ? filePath : "");
}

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
