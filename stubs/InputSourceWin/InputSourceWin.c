/* Stand-in for the Windows touchpad plug-in (InputSourceWin) and user32's GetActiveWindow:
   it reports the device, gesture and deltas that the host or a test last set with SetLastInput. */
#include <stdbool.h>
#include <stdint.h>

static int deviceKind, gesture;
static float panX, panY, zoom;
static void *hookedWindow;
static bool hooked;

bool InitializeHook(void *hwnd) { hookedWindow = hwnd; hooked = true; return true; }
void ShutdownHook(void) { hooked = false; hookedWindow = 0; }
int GetLastDeviceKind(void) { return hooked ? deviceKind : 0; }
int GetLastGesture(void) { return hooked ? gesture : 0; }
float GetLastPanDeltaX(void) { return panX; }
float GetLastPanDeltaY(void) { return panY; }
float GetLastZoomDelta(void) { return zoom; }
bool InputInUsage(void) { return hooked && gesture != 0; }
void *GetActiveWindow(void) { return (void *)(intptr_t)1; }

/* The host's or a test's input: device (0 unknown, 1 mouse, 2 touchpad), gesture (0 none, 1 pan, 2 pinch) and deltas. */
void SetLastInput(int device, int lastGesture, float deltaX, float deltaY, float zoomDelta)
{
    deviceKind = device; gesture = lastGesture; panX = deltaX; panY = deltaY; zoom = zoomDelta;
}
