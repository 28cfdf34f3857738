/* Stands in for the device's utility plugin that src/Raltero/ADUtilServiceBinding declares with [DllImport("__Internal")]:
   badge, notification registration, locale and time zone from this machine, the review prompt. State lasts for the run.
   The device's answers (device token, chosen button) come as messages to the ADUtilServiceManager object, as on the device. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

void UnitySendMessage(const char *obj, const char *method, const char *msg);

static char *dup_string(const char *s)
{
	char *r = malloc(strlen(s) + 1);
	strcpy(r, s);
	return r;
}

static int badge_count, enabled_types, review_answered;

void _createMIOptimizer(void) {}

/* The game is laid out for portrait: UIInterfaceOrientationPortrait. */
int _getStatusBarOrientation(void) { return 1; }

/* With at least one type asked for, the device registers and answers with its token (64 hex digits, one per run);
   with none it refuses. */
void _registerForRemoteNotifcations(const char *remoteUri, int types)
{
	static char token[65];
	if (types == 0) {
		UnitySendMessage("ADUtilServiceManager", "OnRemoteRegistrationDidFail", "No notification types were asked for");
		return;
	}
	if (!token[0]) {
		FILE *f = fopen("/dev/urandom", "rb");
		unsigned char b[32];
		if (!f || fread(b, 1, 32, f) != 32)
			for (int i = 0; i < 32; i++)
				b[i] = (unsigned char)rand();
		if (f)
			fclose(f);
		for (int i = 0; i < 32; i++)
			sprintf(token + 2 * i, "%02x", b[i]);
	}
	enabled_types = types;
	UnitySendMessage("ADUtilServiceManager", "OnRemoteRegistrationDidSucceed", token);
}

void _unregisterForRemoteNotifcations(void) { enabled_types = 0; }
int _getEnabledRemoteNotificationTypes(void) { return enabled_types; }

int _getBadgeCount(void) { return badge_count; }
void _setBadgeCount(int count) { badge_count = count; }

/* The OS shows a local notification while the game is away; here it never is, so nothing is scheduled. */
void _registerForLocalNotifications(const char *content, int afterSeconds) {}
void _unregisterForLocalNotifications(void) {}

/* This machine's offset from UTC, in seconds. */
int _getCurrentTimeZone(void)
{
	time_t now = time(NULL);
	struct tm local;
	localtime_r(&now, &local);
	return (int)local.tm_gmtoff;
}

/* This machine's locale ("en_US" from LANG=en_US.UTF-8), "en_US" when it names none. */
static void machine_locale(char *out, size_t size)
{
	const char *names[] = { "LC_ALL", "LC_MESSAGES", "LANG" };
	const char *v = NULL;
	for (int i = 0; i < 3 && (!v || !*v); i++)
		v = getenv(names[i]);
	if (!v || !*v || !strcmp(v, "C") || !strncmp(v, "C.", 2) || !strcmp(v, "POSIX"))
		v = "en_US";
	snprintf(out, size, "%s", v);
	out[strcspn(out, ".@")] = 0;
}

const char *_getCurrentLocale(void)
{
	char locale[64];
	machine_locale(locale, sizeof locale);
	return dup_string(locale);
}

/* The device's language: the locale's first part ("en"). */
const char *_getCurrentDeviceLocale(void)
{
	char locale[64];
	machine_locale(locale, sizeof locale);
	locale[strcspn(locale, "_-")] = 0;
	return dup_string(locale);
}

/* The prompt is due until the player has answered it once. */
int _needToShowReview(void) { return !review_answered; }

/* Nobody is here to tap, so the prompt is answered with its last button (such prompts end with the one that declines). */
void _askForReview(const char *url, const char *title, const char *body, const char *btn1, const char *btn2, const char *btn3)
{
	const char *chosen = btn3 && *btn3 ? btn3 : btn2 && *btn2 ? btn2 : btn1;
	review_answered = 1;
	UnitySendMessage("ADUtilServiceManager", "OnRateInAppClickedButton", chosen ? chosen : "");
}

/* Logs are not sent from here, so there is nothing to pack. */
void _zipLogFile(void) {}

/* No crash or attribution reporter here to hand these to. */
void _setUserData(const char *userId, int level, int friendCount) {}
void _trackPurchase(const char *productId, const char *currency, double price) {}
