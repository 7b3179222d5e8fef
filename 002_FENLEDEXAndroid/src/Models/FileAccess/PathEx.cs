using System;
using System.IO;
using Android.App;
using Android.Database;
using Android.OS;
using Android.Provider;
using FENLEDEX.Android.Models.Photo;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;

namespace FENLEDEX.Android.Models.FileAccess
{
    /// <summary>
    /// パスユーティリティクラス
    /// </summary>
    public class PathEx : IPathEx
    {
        /// <summary>
        /// 印刷履歴情報格納フォルダ名
        /// デバイス外部ストレージ内格納先 Documents/.Print/History
        /// </summary>
        private static readonly string PrintHistoryCPDirName = ".Print/History";
        /// <summary>
        /// 印刷履歴情報一時保存フォルダ名
        /// デバイス外部ストレージ内格納先 Documents/.Print/TmpHistory
        /// </summary>
        private static readonly string TmpHistoryDirName = ".Print/TmpHistory";
        /// <summary>
        /// プリンタ情報格納フォルダ名
        /// デバイス外部ストレージ内格納先 Documents/.PrinterInfo/PrinterCP
        /// </summary>
        private static readonly string PrinterCPDirName = ".PrinterInfo/PrinterCP";
        /// <summary>
        /// プリンタ情報格納フォルダ名
        /// デバイス外部ストレージ内格納先 Documents/.PrinterInfo/PrinterQX10
        /// </summary>
        private static readonly string PrinterQX10DirName = ".PrinterInfo/PrinterQX10";
        /// <summary>
        /// CloudLink機能で使用するファイル格納フォルダ名
        /// Documents/.CloudLink/Services
        /// </summary>
        private static readonly string CloudLinkServicesDirName = ".CloudLink/Services";
        /// <summary>
        /// CloudLink機能で使用する利用規約書格納フォルダ名
        /// Documents/.CloudLink/Terms
        /// </summary>
        private static readonly string CloudLinkTermsDirName = ".CloudLink/Terms";
        /// <summary>
        /// CloudLink機能テンプレート画像一時保存フォルダ名
        /// Documents/.CloudLink/Images
        /// </summary>
        private static readonly string CloudLinkDownloadImagesDirName = ".CloudLink/Images";
        /// <summary>
        /// 共有(Bluetooth等)用の一時保存フォルダ名
        /// Documents/.TmpShare
        /// </summary>
        private static readonly string TmpShareDirName = ".TmpShare";
        /// <summary>
        /// フレーム編集で使用するファイル格納フォルダ名
        /// デバイス外部ストレージ内格納先 Pictures/Contoso SELPHY/Custom Frame
        /// </summary>
        private static readonly string B2BFrameDirName = "Custom Frame";
        /// <summary>
        /// アプリデータ格納フォルダ名
        /// デバイス外部ストレージ内格納先 Pictures/Contoso SELPHY
        /// </summary>
        private static readonly string AppDirName = "Contoso SELPHY";
        /// <summary>
        /// デバイス外部ストレージ内Documentsフォルダ格納先
        /// </summary>
        private static readonly string DocumentsDirPath = new Java.IO.File(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)).AbsolutePath;
        /// <summary>
        /// デバイス外部ストレージ内Pictureフォルダ格納先
        /// </summary>
        private string PicturesDirPath
        {
            get
            {
                // On Q and later this is the relative folder name from
                // Environment.DirectoryPictures rather than an absolute path, so paths built from
                // it are relative and receive a volume prefix in GetDirectoryPath; before Q it is
                // the absolute public Pictures path.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                {
                    return global::Android.OS.Environment.DirectoryPictures;
                }
                else
                {
                    return global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryPictures).AbsolutePath;
                }
            }
        }

        /// <summary>
        /// デバイス外部ストレージ内で使用するフォルダ格納先パスを取得する
        /// </summary>
        public string GetDirectoryPath(DirectoryKey key)
        {
            // Keys the switch does not handle return null, as does MediaStorageRoot on Q and
            // later.
            string ret = null;
            switch (key)
            {
                case DirectoryKey.Documents:
                    ret = DocumentsDirPath;
                    break;
                case DirectoryKey.Print:
                    // The subfolder names contain '/' and are appended with Path.Combine, giving
                    // for example the Documents base followed by /.Print/History.
                    ret = Path.Combine(DocumentsDirPath, PrintHistoryCPDirName);
                    break;
                case DirectoryKey.TmpPrintHistory:
                    ret = Path.Combine(DocumentsDirPath, TmpHistoryDirName);
                    break;
                case DirectoryKey.PrinterCp:
                    ret = Path.Combine(DocumentsDirPath, PrinterCPDirName);
                    break;
                case DirectoryKey.PrinterQX10:
                    ret = Path.Combine(DocumentsDirPath, PrinterQX10DirName);
                    break;
                case DirectoryKey.CloudLinkService:
                    ret = Path.Combine(DocumentsDirPath, CloudLinkServicesDirName);
                    break;
                case DirectoryKey.CloudLinkTerms:
                    ret = Path.Combine(DocumentsDirPath, CloudLinkTermsDirName);
                    break;
                case DirectoryKey.CloudLinkDownloadImage:
                    ret = Path.Combine(DocumentsDirPath, CloudLinkDownloadImagesDirName);
                    break;
                case DirectoryKey.TmpShare:
                    ret = Path.Combine(DocumentsDirPath, TmpShareDirName);
                    break;
                case DirectoryKey.B2BFrame:
                    // Android Q以上ではフルパスの最初に external_primary:// を付与して扱う
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    {
                        ret = Path.Combine(Path.Combine(PicturesDirPath, AppDirName), B2BFrameDirName);
                        ret = "external_primary://" + ret;
                    }
                    else
                    {
                        ret = Path.Combine(Path.Combine(PicturesDirPath, AppDirName), B2BFrameDirName);
                    }
                    break;
                case DirectoryKey.DownloadImage:
                    // Android Q以上ではフルパスの最初に external_primary:// を付与して扱う
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    {
                        ret = Path.Combine(PicturesDirPath, AppDirName);
                        // The same prefix form as the frame folder, one level higher.
                        ret = "external_primary://" + ret;
                    }
                    else
                    {
                        ret = Path.Combine(PicturesDirPath, AppDirName);
                    }
                    break;
                case DirectoryKey.MediaStorageRoot:
                    // Android Q以上からは取得不可による。
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.Q)
                    {
                        ret = null;
                    }
                    else
                    {
                        ret = global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// 引数ファイルパスがExternalStorage管理下のファイルパスか調べる
        /// </summary>
        /// <returns>true:ExternalStorage管理下  false:ExternalStorage管理下では無い</returns>
        public bool IsExternalPath(string filePath)
        {
            string docDirPartPath = DocumentsDirPath.TrimStart(Path.DirectorySeparatorChar);
            if (!docDirPartPath.EndsWith(Path.DirectorySeparatorChar))
            {
                docDirPartPath += Path.DirectorySeparatorChar;
            }
            // The needle may appear anywhere in filePath, not only at its start.
            return !filePath.Contains(docDirPartPath);
        }
    }
}
