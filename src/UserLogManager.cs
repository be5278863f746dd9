/*
 * Keeps a text log in the persistent data folder, capped at 50 KB, and records Unity errors and
 * exceptions as well as unhandled exceptions. It also opens an error pop-up when one is caught.
 * The singleton getter sets up the file and the hooks. AddLog appends a caller-tagged entry and
 * trims the file each time. The handlers log the error and then pick a pop-up from the static
 * errorPopUp list.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using System.IO;
using System.Linq;
using System.Collections.Generic;


public class UserLogManager : MonoBehaviour
{
    private static UserLogManager _instance;

    /// <summary>
    /// Lazy singleton that returns null outside play mode. Only an instance created here gets the
    /// log path, the GameManager and the log and exception hooks; one found in the scene is
    /// returned as is.
    /// A GameManager made later is looked up when two pop-ups need it; until one exists, the
    /// desktop pop-up opens.
    /// </summary>
    public static UserLogManager Instance {
        get {
            if (_instance == null) {
                if (!Application.isPlaying) return null;

                _instance = FindFirstObjectByType<UserLogManager>();

                if (_instance == null)
                {
                    GameObject logsManagerObject = new GameObject("UserLogsManager");
                    _instance = logsManagerObject.AddComponent<UserLogManager>();
                    DontDestroyOnLoad(logsManagerObject);
                    _instance.gameManager = FindFirstObjectByType<GameManager>();
                    _instance.logFilePath = Path.Combine(Application.persistentDataPath, "LogFile.txt");

                    if (!File.Exists(_instance.logFilePath))
                    {
                    // Create returns an open stream, so it is disposed at once to leave the file
                    // free for later appends.
                    File.Create(_instance.logFilePath).Dispose();
                    }
                    Application.logMessageReceived += _instance.HandleLog;
                    AppDomain.CurrentDomain.UnhandledException += _instance.HandleUnhandledException;
                }
            }
            return _instance;
        }
    }

    private string logFilePath;
    private GameManager gameManager;
    
    /// <summary>
    /// Filled from outside; the handlers read its Count and act only when it holds one or two
    /// controllers.
    /// </summary>
    public static List<FlexibleAnimationController> errorPopUp;
    public void AddLog(string log, [CallerMemberName] string memberName = "",
               [CallerFilePath] string filePath = "",
               [CallerLineNumber] int lineNumber = 0)
    {
        // Caller member, file and line are supplied at each call site. Entries written by
        // HandleLog therefore name HandleLog and its own location rather than the code that logged
        // the error.
        string fileName = Path.GetFileNameWithoutExtension(filePath);
        string fullLogMessage = $"{DateTime.Now:F} | {fileName}.{memberName} (Line {lineNumber}) | {log}";
        // Each entry is followed by a line holding one space, so every entry takes two lines of
        // the file.
        File.AppendAllText(logFilePath, fullLogMessage + "\n \n");
        
        TrimLogFile();
    }

    private void TrimLogFile()
    {
        // 51200 bytes; a file at or below this size is left alone.
        long maxSizeInBytes = 50 * 1024;
        FileInfo fileInfo = new FileInfo(logFilePath);

        if (!fileInfo.Exists || fileInfo.Length <= maxSizeInBytes) return;

        string[] lines = File.ReadAllLines(logFilePath);
        long currentSize = 0;
        List<string> lineToKeep = new List<string>();
        // Walks from the newest line backwards, counting UTF-8 bytes plus the platform newline for
        // each, and stops once the total passes the limit. For example, with a 60 KB file, the
        // newest lines that fit within 50 KB survive and roughly the oldest 10 KB are dropped.
        for (int i = lines.Length - 1; i >= 0; i--) {
            string lineWithNewLine = lines[i] + Environment.NewLine;
            currentSize += System.Text.Encoding.UTF8.GetByteCount(lineWithNewLine);
            if (currentSize > maxSizeInBytes) {
                break;     // we stop when we exceed the limit
            }
            lineToKeep.Insert(0, lines[i]); // add to the beginning
        }
        File.WriteAllLines(logFilePath, lineToKeep);
    }

    public void GetUserLogs() {
        Debug.Log(File.ReadAllText(logFilePath));
    }

    void OnDestroy()
    {
        // Removing handlers that were never added does not throw, so an instance found in the
        // scene rather than created by Instance can still be destroyed.
        Application.logMessageReceived -= HandleLog;
        AppDomain.CurrentDomain.UnhandledException -= HandleUnhandledException;

    }
    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            string log = $"{DateTime.Now:F} | [{type}] {logString}\n{stackTrace}";
            AddLog(log);
            // With one pop-up, it is opened if closed. With two, every open one is closed, then
            // index 0 opens on the Mobile platform and index 1 otherwise, including when no
            // GameManager exists. Any other count opens nothing.
            switch (errorPopUp.Count) {
            case 0:
                break;
            case 1:
                    if (!errorPopUp[0].GetAnimationState())
                        errorPopUp[0].ToggleAnimation();
                break;
            case 2:
                    foreach (FlexibleAnimationController popUp in errorPopUp.Where(popUp => popUp.GetAnimationState()))
                    {
                        popUp.ToggleAnimation();
                    }
                    
                    if (gameManager == null) gameManager = FindFirstObjectByType<GameManager>();
                    if (!errorPopUp[gameManager != null && gameManager.plateforme == "Mobile" ? 0 : 1].GetAnimationState())
                        errorPopUp[gameManager != null && gameManager.plateforme == "Mobile" ? 0 : 1].ToggleAnimation();
                break;
            }
        }
    }


    private void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // Payloads that are not Exception objects are neither logged nor shown.
        Exception ex = e.ExceptionObject as Exception;
        if (ex != null)
        {
            string log = $"{DateTime.Now:F} | [UnhandledException] {ex.Message}\n{ex.StackTrace}";
            AddLog(log);
            switch (errorPopUp.Count)
            {
                case 0:
                    break;
                case 1:
                    if (!errorPopUp[0].GetAnimationState())
                        errorPopUp[0].ToggleAnimation();
                    break;
                case 2:
                    foreach (FlexibleAnimationController popUp in errorPopUp.Where(popUp => popUp.GetAnimationState()))
                    {
                        popUp.ToggleAnimation();
                    }

                    if (gameManager == null) gameManager = FindFirstObjectByType<GameManager>();
                    if (!errorPopUp[gameManager != null && gameManager.plateforme == "Mobile" ? 0 : 1].GetAnimationState())
                        errorPopUp[gameManager != null && gameManager.plateforme == "Mobile" ? 0 : 1].ToggleAnimation();
                    break;
            }
        }
    }
}
