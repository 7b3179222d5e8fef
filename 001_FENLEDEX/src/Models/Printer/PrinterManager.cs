/*
 * A process-wide singleton that keeps two printer settings, one for the PrinterType.CP1500 family
 * and one for QX10, each persisted in its own Printer.json under a per-type directory. The values
 * themselves live in App.ApplicationCurrentDataModel.PrinterDataModel; the manager only checks
 * their type and mirrors them to disk. Creating the instance loads both files, and each later
 * assignment or Save call rewrites the file for that type.
 */
using FENLEDEX.Library.Common;
using FENLEDEX.Library.Constants;
using FENLEDEX.Library.Log;
using FENLEDEX.Models.FileAccess;
using System;

namespace FENLEDEX.Models.Printer
{
    /// <summary>
    /// プリンター管理クラス
    /// シングルトンパターンで実装。
    /// </summary>
    public class PrinterManager
    {
        /// <summary>
        /// Guarded by _instanceCreateLocker, so the constructor, and with it the file loading, runs
        /// at most once.
        /// </summary>
        private static PrinterManager _instance;
        private static object _instanceCreateLocker = new object();
        private readonly string _printerFileName = "Printer.json";
        /// <summary>
        /// Field initializers run before the constructor body, so both directory paths are ready
        /// when LoadFromJsonFile builds the file paths.
        /// </summary>
        private readonly string _printerCP1500DirPath = PathEx.GetDirectoryPath(DirectoryKey.PrinterCP1500);
        private readonly string _printerQX10DirPath = PathEx.GetDirectoryPath(DirectoryKey.PrinterQX10);
        private PrinterManager()
        {
            LoadFromJsonFile();
        }

        /// <summary>
        /// CP2で設定したプリンター設定情報。
        /// QX10のプリンターの場合、Null
        /// </summary>
        public PrinterData CurrentCP2ndGPrinter
        {
            get => App.ApplicationCurrentDataModel.PrinterDataModel.CurrentCP2ndGPrinter;
            set
            {
                // A value of another printer type is ignored silently and nothing is saved; null
                // is accepted, and it clears the setting and is written to the file.
                if (value == null || value.PrinterType == PrinterTypeConstans.PrinterType.CP1500)
                {
                    App.ApplicationCurrentDataModel.PrinterDataModel.CurrentCP2ndGPrinter = value;
                    SaveToJsonFile(PrinterTypeConstans.PrinterType.CP1500);
                }
            }
        }

        /// <summary>
        /// Qx10で設定したプリンター設定情報。
        /// CP2のプリンターの場合、Null
        /// </summary>
        public PrinterData CurrentQX10Printer
        {
            get => App.ApplicationCurrentDataModel.PrinterDataModel.CurrentQX10Printer;
            set
            {
                // Same rule as the other setter: only null or a QX10 value replaces the stored
                // setting and triggers a write.
                if (value == null || value.PrinterType == PrinterTypeConstans.PrinterType.QX10)
                {
                    App.ApplicationCurrentDataModel.PrinterDataModel.CurrentQX10Printer = value;
                    SaveToJsonFile(PrinterTypeConstans.PrinterType.QX10);
                }
            }
        }

        /// <summary>
        /// プリンター管理のインスタンスを取得する
        /// </summary>
        public static PrinterManager Instance
        {
            get
            {
                lock (_instanceCreateLocker)
                {
                    if (_instance == null)
                    {
                        _instance = new PrinterManager();
                    }
                }
                // The instance is read after the lock is released; once it is set, it is never
                // replaced.
                return _instance;
            }
        }

        /// <summary>
        /// 現在のプリンターを保存する
        /// </summary>
        /// <param name="printerType">プリンターの種類</param>
        public void Save(PrinterTypeConstans.PrinterType printerType)
        {
            // Writes whatever value is currently held for that type, for example after a caller
            // has changed fields of the existing PrinterData object in place.
            this.SaveToJsonFile(printerType);
        }

        /// <summary>
        /// CP1500プリンター情報のファイルパス
        /// </summary>
        private string CP1500PrinterFilePath => $"{_printerCP1500DirPath}/{_printerFileName}";

        /// <summary>
        /// QX10プリンター情報のファイルパス
        /// </summary>
        private string QX10PrinterFilePath => $"{_printerQX10DirPath}/{_printerFileName}";

        /// <summary>
        /// JSONファイルからプリンター設定を読み込む
        /// </summary>
        private void LoadFromJsonFile()
        {
            try
            {
                // Loading goes through the property setters, so each file that is found is also
                // validated by type and written back at once. An exception in the first load skips
                // the second.
                if (FileEx.Exists(QX10PrinterFilePath))
                {
                    CurrentQX10Printer = JSonUtils.DeserializeFromFile<PrinterData>(QX10PrinterFilePath);
                }
                if (FileEx.Exists(CP1500PrinterFilePath))
                {
                    CurrentCP2ndGPrinter = JSonUtils.DeserializeFromFile<PrinterData>(CP1500PrinterFilePath);
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
        }

        /// <summary>
        /// JSONファイルにプリンター設定を保存する
        /// </summary>
        private void SaveToJsonFile(PrinterTypeConstans.PrinterType printerType)
        {
            try
            {
                switch (printerType)
                {
                    case PrinterTypeConstans.PrinterType.QX10:
                        // The directory is created on first save, so the file write that follows
                        // has a place to go.
                        if (!FileEx.Exists(_printerQX10DirPath))
                        {
                            FileEx.CreateDirectory(_printerQX10DirPath);
                        }
                        JSonUtils.SerializeToFile(QX10PrinterFilePath, CurrentQX10Printer);
                        break;
                    case PrinterTypeConstans.PrinterType.CP1500:
                        if (!FileEx.Exists(_printerCP1500DirPath))
                        {
                            FileEx.CreateDirectory(_printerCP1500DirPath);
                        }
                        // The current value can be null, in which case the file receives the
                        // serialized form of null.
                        JSonUtils.SerializeToFile(CP1500PrinterFilePath, CurrentCP2ndGPrinter);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                DebugLog.Error(this, e);
            }
        }

    }
}
