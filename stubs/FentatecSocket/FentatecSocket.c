/* A plain stand-in for the native FentatecSocket library and the tracking server behind it, which
 * cannot be had here. It exports what src/FentatecAccessibility.cs imports, keeps a record of every
 * call, one line a call, and holds the subscribed callbacks; the entry points under "The server's
 * side" let the example and the tests play the server. It opens no network connection. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define V3 "%g, %g, %g"

typedef void (*Function) (void);
typedef void (*CameraCallBack) (float, float, float, float, float, float, float, float, float, float, float, float, float);
typedef void (*ModelCallBack) (int, float, float, float, float, float, float, float, float, float, float, float, float);
typedef struct {
	int count;
	struct { char *id; Function callBack; } *items;
} List;

static List connectionCallBacks, disconnectionCallBacks, cameras, models;
static int connected;
static char *record;
static size_t recordLength;

static void rec (const char *format, ...) {
	va_list arguments;
	va_start (arguments, format);
	int length = vsnprintf (NULL, 0, format, arguments);
	va_end (arguments);
	record = realloc (record, recordLength + length + 2);
	va_start (arguments, format);
	vsnprintf (record + recordLength, length + 1, format, arguments);
	va_end (arguments);
	recordLength += length;
	record[recordLength++] = '\n';
	record[recordLength] = 0;
}

static void add (List *list, const char *id, Function callBack) {
	list->items = realloc (list->items, (list->count + 1) * sizeof *list->items);
	list->items[list->count].id = id ? strdup (id) : NULL;
	list->items[list->count++].callBack = callBack;
}

static void clear (List *list) {
	while (list->count > 0)
		free (list->items[--list->count].id);
}

/* The latest subscription under an id is the one the server sends to. */
static Function find (List *list, const char *id) {
	for (int i = list->count; i-- > 0;)
		if (list->items[i].id && !strcmp (list->items[i].id, id))
			return list->items[i].callBack;
	return NULL;
}

static void callAll (List *list) {
	for (int i = 0; i < list->count; i++)
		list->items[i].callBack ();
}

/* .NET frees a returned string, so each one is a fresh malloc'd copy. */
char *getVersion (void) { rec ("getVersion()"); return strdup ("0.1-stand-in"); }
void setUpdateSection (const char *section) { rec ("setUpdateSection(%s)", section); }
void setUpdateFile (const char *updateFile) { rec ("setUpdateFile(%s)", updateFile); }
void startFentatec (const char *parameter) { rec ("startFentatec(%s)", parameter); }
void showDebug (void) { rec ("showDebug()"); }
void initSystem (const char *forwardVec, const char *upVec, const char *rightVec) { rec ("initSystem(%s, %s, %s)", forwardVec, upVec, rightVec); }
void subscribeChannel (const char *id) { rec ("subscribeChannel(%s)", id); }
void unSubscribeChannel (const char *channel) { rec ("unSubscribeChannel(%s)", channel); }
void addConnectionCallBack (Function callBack) { rec ("addConnectionCallBack()"); add (&connectionCallBacks, NULL, callBack); }
void addDisconnectionCallBack (Function callBack) { rec ("addDisconnectionCallBack()"); add (&disconnectionCallBacks, NULL, callBack); }
int isConnectedToFentatec (void) { rec ("isConnectedToFentatec()"); return connected; }
void disconnect (void) { rec ("disconnect()"); connected = 0; }

void connect (const char *callType, const char *callSerial) {
	rec ("connect(%s, %s)", callType, callSerial);
	connected = 1;
	callAll (&connectionCallBacks);
}

void connectTo (const char *host, int port, const char *callType, const char *callSerial) {
	rec ("connectTo(%s, %d, %s, %s)", host, port, callType, callSerial);
	connected = 1;
	callAll (&connectionCallBacks);
}

void subscribeCamera (const char *id, const char *cameraName, CameraCallBack callBack) {
	rec ("subscribeCamera(%s, %s)", id, cameraName);
	add (&cameras, id, (Function) callBack);
}

void subscribeBoundingBox (const char *id, const char *name, float po_x, float po_y, float po_z, float vx_x, float vx_y, float vx_z, float vy_x, float vy_y, float vy_z, float vz_x, float vz_y, float vz_z) {
	rec ("subscribeBoundingBox(%s, %s, " V3 ", " V3 ", " V3 ", " V3 ")", id, name, po_x, po_y, po_z, vx_x, vx_y, vx_z, vy_x, vy_y, vy_z, vz_x, vz_y, vz_z);
}

void subscribeModel (const char *id, const char *name, float po_x, float po_y, float po_z, float vx_x, float vx_y, float vx_z, float vy_x, float vy_y, float vy_z, float vz_x, float vz_y, float vz_z, ModelCallBack callBack) {
	rec ("subscribeModel(%s, %s, " V3 ", " V3 ", " V3 ", " V3 ")", id, name, po_x, po_y, po_z, vx_x, vx_y, vx_z, vy_x, vy_y, vy_z, vz_x, vz_y, vz_z);
	add (&models, id, (Function) callBack);
}

void emptyLists (void) {
	rec ("emptyLists()");
	clear (&cameras);
	clear (&models);
}

void sendMRIMarker (const char *mriName, const char *mriType, int markerNr, int timeStamp, float x, float y, float xh, float yh, float angle, int visible, int mriNr, float value1, float value2, float value3, int exclude) {
	rec ("sendMRIMarker(%s, %s, %d, %d, %g, %g, %g, %g, %g, %d, %d, " V3 ", %d)", mriName, mriType, markerNr, timeStamp, x, y, xh, yh, angle, visible, mriNr, value1, value2, value3, exclude);
}

/* The server's side. */
int sendCameraPose (const char *id, float x, float y, float z, float ya, float pa, float ra, float fov, float fx, float fy, float fz, float ux, float uy, float uz) {
	CameraCallBack callBack = (CameraCallBack) find (&cameras, id);
	if (callBack)
		callBack (x, y, z, ya, pa, ra, fov, fx, fy, fz, ux, uy, uz);
	return callBack != NULL;
}

int sendModelPose (const char *id, int v, float x, float y, float z, float ya, float pa, float ra, float fx, float fy, float fz, float ux, float uy, float uz) {
	ModelCallBack callBack = (ModelCallBack) find (&models, id);
	if (callBack)
		callBack (v, x, y, z, ya, pa, ra, fx, fy, fz, ux, uy, uz);
	return callBack != NULL;
}

void dropConnection (void) {
	connected = 0;
	callAll (&disconnectionCallBacks);
}

char *callRecord (void) { return strdup (record ? record : ""); }
