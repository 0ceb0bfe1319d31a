/*
 * Plain stand-in for the Steamworks runtime (the native steam_api library and the Steam client
 * behind it) and for the native half of the callback bridge, which a real build compiles against
 * the Steamworks SDK. The build compiles it into libsteam_api.so; it talks to no Steam client.
 * The SteamStub_ functions are the host's side, called only by the tests and the example.
 * Callbacks are run from a timer thread, so all state is guarded by one (recursive) lock.
 */
#define _GNU_SOURCE
#include <pthread.h>
#include <stdbool.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
	void (*stats_received)(bool success);
	void (*lobby_list_received)(int count);
	void (*achievement_icon_received)(const char *utf8_name, int icon_id);
} callback_bridge;

enum { STATS_RECEIVED, LOBBY_LIST_RECEIVED, ACHIEVEMENT_ICON_RECEIVED };
typedef struct { int kind; int value; char name[128]; } callback;
typedef struct { char id[128], name[128], desc[256]; bool hidden, achieved; } achievement;

#define MAX_BRIDGES 16
#define MAX_CALLBACKS 64
#define MAX_ACHIEVEMENTS 64

static pthread_mutex_t lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static _Atomic bool initialised, logged_on = true;
static int user, user_stats;
static callback_bridge *bridges[MAX_BRIDGES];
static callback queue[MAX_CALLBACKS];
static int queued;
static achievement achievements[MAX_ACHIEVEMENTS];
static int achievement_count;

/* The SteamAppId environment variable, else the number in ./steam_appid.txt; 0 when neither. */
static unsigned int find_app_id(void)
{
	const char *env = getenv("SteamAppId");
	unsigned int app_id = env ? (unsigned int)strtoul(env, NULL, 10) : 0;
	FILE *file;
	if (app_id == 0 && (file = fopen("steam_appid.txt", "r")) != NULL) {
		if (fscanf(file, "%u", &app_id) != 1)
			app_id = 0;
		fclose(file);
	}
	return app_id;
}

static void post(int kind, int value, const char *name)
{
	pthread_mutex_lock(&lock);
	if (initialised && queued < MAX_CALLBACKS) {
		callback *c = &queue[queued++];
		c->kind = kind;
		c->value = value;
		snprintf(c->name, sizeof c->name, "%s", name ? name : "");
	}
	pthread_mutex_unlock(&lock);
}

static achievement *find_achievement(void *handle, const char *id)
{
	for (int i = 0; handle && id && i < achievement_count; i++)
		if (strcmp(achievements[i].id, id) == 0)
			return &achievements[i];
	return NULL;
}

bool SteamAPI_RestartAppIfNecessary(unsigned int app_id)
{
	(void)app_id;
	return find_app_id() == 0;
}

bool SteamAPI_Init(void)
{
	pthread_mutex_lock(&lock);
	initialised = find_app_id() != 0;
	bool result = initialised;
	pthread_mutex_unlock(&lock);
	return result;
}

void SteamAPI_Shutdown(void)
{
	pthread_mutex_lock(&lock);
	initialised = false;
	queued = 0;
	pthread_mutex_unlock(&lock);
}

/* Delivers the callbacks queued so far, in order, through every registered bridge. */
void SteamAPI_RunCallbacks(void)
{
	callback pending[MAX_CALLBACKS];
	pthread_mutex_lock(&lock);
	int count = initialised ? queued : 0;
	memcpy(pending, queue, sizeof(callback) * count);
	if (initialised)
		queued = 0;
	for (int i = 0; i < count && initialised; i++) {
		for (int b = 0; b < MAX_BRIDGES; b++) {
			callback_bridge *bridge = bridges[b];
			if (bridge == NULL)
				continue;
			if (pending[i].kind == STATS_RECEIVED)
				bridge->stats_received(pending[i].value != 0);
			else if (pending[i].kind == LOBBY_LIST_RECEIVED)
				bridge->lobby_list_received(pending[i].value);
			else
				bridge->achievement_icon_received(pending[i].name, pending[i].value);
		}
	}
	pthread_mutex_unlock(&lock);
}

void CreateCallbackBridge(callback_bridge *bridge)
{
	pthread_mutex_lock(&lock);
	for (int b = 0; b < MAX_BRIDGES; b++) {
		if (bridges[b] == NULL) {
			bridges[b] = bridge;
			break;
		}
	}
	pthread_mutex_unlock(&lock);
}

void DestroyCallbackBridge(callback_bridge *bridge)
{
	pthread_mutex_lock(&lock);
	for (int b = 0; b < MAX_BRIDGES; b++)
		if (bridges[b] == bridge)
			bridges[b] = NULL;
	pthread_mutex_unlock(&lock);
}

void *SteamAPI_SteamUser_v023(void)
{
	return initialised ? &user : NULL;
}

void *SteamAPI_SteamUserStats_v012(void)
{
	return initialised ? &user_stats : NULL;
}

bool SteamAPI_ISteamUser_BLoggedOn(void *self)
{
	return self != NULL && logged_on;
}

bool SteamAPI_ISteamUserStats_RequestCurrentStats(void *self)
{
	if (self == NULL || !logged_on)
		return false;
	post(STATS_RECEIVED, 1, NULL);
	return true;
}

bool SteamAPI_ISteamUserStats_GetAchievement(void *self, const char *name, bool *achieved)
{
	pthread_mutex_lock(&lock);
	achievement *a = find_achievement(self, name);
	if (a != NULL)
		*achieved = a->achieved;
	pthread_mutex_unlock(&lock);
	return a != NULL;
}

/* Keys "name", "desc" and "hidden" ("1" or "0"); "" for anything else. */
const char *SteamAPI_ISteamUserStats_GetAchievementDisplayAttribute(void *self, const char *name, const char *key)
{
	pthread_mutex_lock(&lock);
	achievement *a = find_achievement(self, name);
	const char *value = "";
	if (a != NULL && strcmp(key, "name") == 0)
		value = a->name;
	else if (a != NULL && strcmp(key, "desc") == 0)
		value = a->desc;
	else if (a != NULL && strcmp(key, "hidden") == 0)
		value = a->hidden ? "1" : "0";
	pthread_mutex_unlock(&lock);
	return value;
}

/* The host's side. */
void SteamStub_SetLoggedOn(bool value)
{
	logged_on = value;
}

void SteamStub_AddAchievement(const char *id, const char *name, const char *desc, bool hidden, bool achieved)
{
	pthread_mutex_lock(&lock);
	if (achievement_count < MAX_ACHIEVEMENTS) {
		achievement *a = &achievements[achievement_count++];
		snprintf(a->id, sizeof a->id, "%s", id);
		snprintf(a->name, sizeof a->name, "%s", name);
		snprintf(a->desc, sizeof a->desc, "%s", desc);
		a->hidden = hidden;
		a->achieved = achieved;
	}
	pthread_mutex_unlock(&lock);
}

void SteamStub_PostLobbyListReceived(int count)
{
	post(LOBBY_LIST_RECEIVED, count, NULL);
}

void SteamStub_PostAchievementIconReceived(const char *utf8_name, int icon_id)
{
	post(ACHIEVEMENT_ICON_RECEIVED, icon_id, utf8_name);
}

void SteamStub_Reset(void)
{
	pthread_mutex_lock(&lock);
	initialised = false;
	logged_on = true;
	queued = 0;
	achievement_count = 0;
	memset(bridges, 0, sizeof bridges);
	pthread_mutex_unlock(&lock);
}
