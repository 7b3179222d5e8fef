/*
 * Describes one navigation bar button by its icon, title, click action, automation ID and disabled
 * state. The defaults are no icon, a null title and action, and enabled.
 */
using System;

namespace FENLEDEX.Models.NavigationItem
{
    /// <summary>
    /// ナビゲーションバーのボタンアイテム情報を保持
    /// </summary>
    public class BarButtonItem
    {
        public enum IconType { None, Menu, SelectPrinter, Close, Info, Home }

        /// <summary>ボタンのアイコン種類、Noneのときはアイコン無し（初期値）</summary>
        public IconType Icon { get; set; } = IconType.None;
        /// <summary>タイトルテキスト、アイコン未設定時は必須</summary>
        public string TitleText { get; set; } = null;
        /// <summary>ボタンのクリック時イベントハンドラ</summary>
        public Action Click { get; set; } = null;
        /// <summary>ボタンのAutomationId</summary>
        public string AutomationId { get; set; } = null;
        /// <summary>ボタンが無効状態かどうか</summary>
        public bool IsDisabled { get; set; } = false;
    }
}
