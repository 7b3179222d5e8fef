/*
 * Defines the device and app services each platform supplies: device id, memory size, screen
 * keep-on, background tasks, and keyboard height changes and hiding.
 */
using System;

namespace FENLEDEX.Library.AppInfo
{
    /// <summary>
    /// 端末・アプリ情報（プラットフォームごとに実装）
    /// </summary>
    public interface IAppInfo
    {
        string GetDeviceID();
        UInt64 GetPhysicalMemorySize();
        void SetKeepScreen(bool isKeep);
        long BeginBackgroundTask(Action OnExpiration);
        void EndBackgroundTask(long taskId);
        void AddKeyboardChangeObserver(Action<float> delegateAction);
        void RemoveKeyboardChangeObserver();
        void HideKeyboard();
    }
}
