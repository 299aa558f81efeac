/*
 * Static checks and guards used around queueing and opening windows. They log problems through
 * DebugLogger and return a boolean or a filtered value rather than throwing, so callers can skip
 * or drop a bad window. CheckWindowsQueue prunes null or destroyed entries in place.
 * NeedOpenWindow decides whether a newly queued window should open now. SafeOpenWindow wraps the
 * open call, so a failure shows an error window and closes the window that failed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CustomLogger;

public static class WindowErrorsController {
    /// <summary>
    /// Uses the UnityEngine.Object bool conversion, so a destroyed window counts as incorrect, just
    /// like a null one.
    /// </summary>
    public static bool IsWindowCorrect(Window window) {
        if (window) return true;
        DebugLogger.Error(null, "Добавляемое окно в очередь некорректно. Окно не будет добавлено в очередь.", LogColor.red);
        return false;
    }

    /// <summary>
    /// Changes the given list and returns that same list. After each removal the scan restarts from
    /// index 0. The loop ends only when a full pass finds no null entry and no destroyed Window;
    /// for example, two bad entries take three passes.
    /// </summary>
    public static List<WindowQueueObject> CheckWindowsQueue(List<WindowQueueObject> windowsQueue) {
        while (true) {
            bool noBadWindowsInCheckList = true;
            for (int i = 0; i < windowsQueue.Count; i++) {
                if (windowsQueue[i] == null || !windowsQueue[i].Window) {
                    windowsQueue.Remove(windowsQueue[i]);
                    DebugLogger.Error(null, "Найдено некорректное окно в списке. Оно будет удалено из очереди.", LogColor.red);
                    noBadWindowsInCheckList = false;
                    break;
                }
            }

            if (noBadWindowsInCheckList) break;
        }

        return windowsQueue;
    }

    /// <summary>
    /// Returns true only while the entry's Window still exists. A null entry throws inside the try,
    /// is logged, and gives false.
    /// </summary>
    public static bool CanReact(WindowQueueObject windowObject) {
        try {
            if (windowObject.Window) return true;
        } catch (System.Exception error) {
            DebugLogger.Error(null, error, LogColor.red);
            DebugLogger.Error(null, "Окно не может реагировать на открытие другого окна", LogColor.red);
        }

        return false;
    }

    /// <summary>
    /// Returns true when addedToTop is set or when every instance's GameObject is inactive. An
    /// empty dictionary also gives true, because All over no items is true.
    /// </summary>
    public static bool NeedOpenWindow(Dictionary<string, Window> windowsInstances, bool addedToTop = false) {
        try {
            List<bool> windowsIsActive =
                windowsInstances.Select(windowOb => windowOb.Value.gameObject.activeSelf).ToList();
            return addedToTop || windowsIsActive.All(isActive => !isActive);
        } catch {
            Debug.Log("Refreash windowsInstances");
            Debug.Log("was: " + windowsInstances.Count);
            WindowManager.instance.UpdateWindowInstances();
            windowsInstances = WindowManager.instance.windowsInstances;
            Debug.Log("become: " + windowsInstances.Count);
            List<bool> windowsIsActive =
                windowsInstances.Select(windowOb => windowOb.Value.gameObject.activeSelf).ToList();
            return addedToTop || windowsIsActive.All(isActive => !isActive);
        }
    }

    /// <summary>
    /// Rejects entries whose window is gone. Also rejects entries whose window is already active
    /// with the same Id, so the manager can drop them and go on to the next one.
    /// </summary>
    public static bool CanOpenWindow(WindowQueueObject windowObject) {
        if (windowObject.Window == null || windowObject.Window.gameObject == null) {
            Debug.LogWarning("Window already destroyed\n");
            return false;
        }

        if (windowObject.Window.gameObject.activeSelf && windowObject.Window.WindowId == windowObject.Id) {
            DebugLogger.Error(null,
                "Окно не может открыться. Это окно будет удалено из очереди, после чего менеджер запустит следующее окно из очереди.",
                LogColor.yellow);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns the prefab's Window component, which may be null after an error is logged. An active
    /// prefab is switched off through NGUITools and an error is logged; in either case the
    /// component found at the start is returned.
    /// </summary>
    public static Window GetScript(GameObject windowPrefab) {
        Window window = windowPrefab.GetComponent<Window>();
        if (!window)
            DebugLogger.Error(null,
                "Скрипт окна отсутсвует на префабе. Результат поиска окна будет равен null, что весьма вероятно повлечет за собой ошибки.",
                LogColor.red);
        if (!windowPrefab.activeSelf) return window;
        NGUITools.SetActive(windowPrefab, false);
        DebugLogger.Error(null, "Префаб окна " + windowPrefab.name +
                                " изначально активирован. Его нужно отключать перед сохранением в префаб.",
            LogColor.red);

        return window;
    }

    /// <summary>
    /// Converts the prefab to bool and logs an error when it is null or destroyed.
    /// </summary>
    public static bool IsPrefabNotNull(GameObject windowPrefab) {
        if (!windowPrefab)
            DebugLogger.Error(null, "Окно не было добавлено в WindowManager. Обновите ресурсы проекта.",
                LogColor.red);
        return windowPrefab;
    }

    /// <summary>
    /// If OpenWindow throws, the exception is logged and a WindowError simple window is queued over
    /// other windows. The failing window is then closed with false.
    /// </summary>
    public static void SafeOpenWindow(WindowQueueObject windowObject) {
        try {
            windowObject.Window.OpenWindow(windowObject.Id, windowObject.ContentParams);
        } catch (System.Exception exception) {
            Debug.LogError(exception);
            DebugLogger.Log(null, "Произошла ошибка при открытии окна. Окно будет закрыто.", LogColor.red);
            WindowManager.instance.helper.OpenSimpleWindow(sid: 0, priority: WindowPriority.OverOtherWindows,
                windowType: SimpleWindowType.WindowError);
            windowObject.Window.CloseWindow(false);
        }
    }
}
