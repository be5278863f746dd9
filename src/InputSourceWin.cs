/*
 * Reads Windows touchpad gestures through a native hook plugin and turns them into camera pan and
 * zoom. The hook is installed on the active window when the component is enabled and removed when
 * it is disabled. Each frame the last device kind and gesture are polled, and only touchpad input
 * is forwarded: a pan as an X/Y delta and a pinch as a zoom delta. The latest kind and gesture are
 * kept in static fields, which every instance reports.
 */
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

public class InputSourceWin : MonoBehaviour
{
    CameraController cameraController;

    /// <summary>
    /// The plugin's ints are cast straight to these enums, so the declaration order (0, 1, 2) must
    /// match the codes the plugin returns.
    /// </summary>
    public enum DeviceKind { Unknown, Mouse, Touchpad }
    public enum GestureKind { None, Pan, Pinch }

    static DeviceKind actualKind;
    static GestureKind actualGesture;

    // --- Import des fonctions de la DLL ---
    [DllImport("InputSourceWin", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool InitializeHook(System.IntPtr hwnd);

    [DllImport("InputSourceWin", CallingConvention = CallingConvention.Cdecl)]
    private static extern void ShutdownHook();

    [DllImport("InputSourceWin", CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetLastDeviceKind();

    [DllImport("InputSourceWin", CallingConvention = CallingConvention.Cdecl)]
    private static extern int GetLastGesture();

    [DllImport("InputSourceWin", CallingConvention = CallingConvention.Cdecl)]
    private static extern float GetLastPanDeltaX();

    [DllImport("InputSourceWin", CallingConvention = CallingConvention.Cdecl)]
    private static extern float GetLastPanDeltaY();

    [DllImport("InputSourceWin", CallingConvention = CallingConvention.Cdecl)]
    private static extern float GetLastZoomDelta();

    [DllImport("InputSourceWin", CallingConvention = CallingConvention.Cdecl)]
    private static extern bool InputInUsage();

    // Import propre de GetActiveWindow depuis User32.dll
    [DllImport("user32.dll")]
    private static extern System.IntPtr GetActiveWindow();

    private void OnEnable()
    {
        if (!cameraController)
        {
            // It is looked up once when not assigned in the inspector, before any Update uses it.
            cameraController = FindFirstObjectByType<CameraController>();
        }

        // Hooks the window that is active at enable time; ShutdownHook in OnDisable undoes it.
        InitializeHook(GetActiveWindow());
    }

    private void OnDisable()
    {
        ShutdownHook();
    }

    void Update()
    {
        InputInUsage();

        actualKind = (DeviceKind)GetLastDeviceKind();
        if(actualKind != DeviceKind.Touchpad)
        {
            // For mouse or unknown input nothing is forwarded and actualGesture keeps its last
            // value, so GetGesture can report an earlier gesture.
            return;
        }

        actualGesture = (GestureKind)GetLastGesture();

        switch (actualGesture)
        {
            case GestureKind.Pan:
                // --- Si le geste est un Pan (déplacement du doigt), on lit le delta X et Y ---
                float dx = GetLastPanDeltaX();
                float dy = GetLastPanDeltaY();
                cameraController.OnTouchpadMove(new Vector2(dx, dy));
                break;

            case GestureKind.Pinch:
                // --- Si le geste est un Pinch (zoom / dézoom), on lit le delta de zoom ---
                float zoomDelta = GetLastZoomDelta();
                cameraController.OnTouchpadZoom(zoomDelta);
                break;
        }
    }

    public DeviceKind GetKind() { return actualKind; }

    public GestureKind GetGesture() { return actualGesture; }
}
