/*
 * Loads every layout definition from nine resource files into one dictionary and looks them up by
 * layout type, paper type, borderless setting and border width. The constructor runs once, inside
 * the lock in Instance. It deserializes each file into LayoutInfoFile and keys each entry with the
 * instance MakeKey(). Get builds its key from its four arguments with the static MakeKey overload,
 * so both overloads must produce identical strings for a lookup to match. After construction the
 * dictionary is only read.
 */
using System.Collections.Generic;
using FENLEDEX.Library.PrintCapabilities;
using DataContract = System.Runtime.Serialization.DataContractAttribute;
using DataMember = System.Runtime.Serialization.DataMemberAttribute;
using FENLEDEX.Library.Common;

namespace FENLEDEX.Library.Layout.Information
{
    /// <summary>
    /// シングルトン。
    /// 
    /// レイアウト情報ファイルをデシリアライズしてレイアウト情報を返す。
    /// </summary>
    public class LayoutInfoGetterService
    {
        private static object _instanceCreateLocker = new object();
        private static LayoutInfoGetterService _instance;

        /// <summary>
        /// シリアライズ用クラス。
        /// </summary>
        [DataContract]
        private class LayoutInfoFile
        {
            [DataMember(Name = "layouts")]
            public LayoutInfo[] Layouts { get; set; }
        }

        /// <summary>
        /// Filled only in the constructor. A key collision between any two entries, even entries
        /// from different files, makes Add throw ArgumentException, which then escapes the Instance
        /// getter.
        /// </summary>
        private readonly Dictionary<string, LayoutInfo> _layoutInfos;

        /// <summary>
        /// すべてのレイアウト情報。
        /// </summary>
        public IEnumerable<LayoutInfo> LayoutInfos { get { return _layoutInfos.Values; } }

        /// <summary>
        /// LayoutInfoGetterService の唯一のインスタンスを取得する。
        /// まだインスタンスがなかった場合は、このプロパティに初めてアクセスしたスレッドが生成する。
        /// 複数のスレッドから呼ばれた場合であってもそのうち１つのみが
        /// 新しいインスタンスを生成する。
        /// </summary>
        public static LayoutInfoGetterService Instance
        {
            get
            {
                // Every access takes the lock, not only the first. Because the constructor runs
                // inside the lock, a second thread waits instead of loading the files again, and a
                // constructor exception leaves _instance null so the next access retries the load.
                lock (_instanceCreateLocker)
                {
                    if (_instance == null)
                    {
                        _instance = new LayoutInfoGetterService();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// レイアウト情報を取得する。
        /// </summary>
        /// <param name="layoutType">レイアウトタイプ</param>
        /// <param name="paperType">用紙タイプ</param>
        /// <param name="borderless">ボーダレス</param>
        /// <param name="borderWidthType">ノーマル余白の種類</param>
        /// <returns>見つかったレイアウト情報。なければ null。</returns>
        public LayoutInfo Get(LayoutType layoutType, PaperType paperType, Borderless borderless, BorderWidthType borderWidthType)
        {
            // キー。
            string key = LayoutInfo.MakeKey(layoutType, paperType, borderless, borderWidthType);

            // 取得。
            LayoutInfo layoutInfo;
            // A missing combination is not an error: TryGetValue leaves layoutInfo null, and that
            // null is returned to the caller.
            _layoutInfos.TryGetValue(key, out layoutInfo);
            return layoutInfo;
        }
        

        /// <summary>
        /// constructor。
        /// インスタンスは直接 new せずに Instance からアクセスすることで生成される。
        /// 
        /// デシリアライズは起動後一度しか行われない。
        /// </summary>
        private LayoutInfoGetterService()
        {
            _layoutInfos = new Dictionary<string, LayoutInfo>();

            // レイアウト情報ファイル名。
            string[] layoutInfoFileNames = {
                                               "FENLEDEX.Library.Resources.Layouts.layout_bookmark.json",
                                               "FENLEDEX.Library.Resources.Layouts.layout_combination.json",
                                               "FENLEDEX.Library.Resources.Layouts.layout_nup.json",
                                               "FENLEDEX.Library.Resources.Layouts.layout_seal.json",
                                               "FENLEDEX.Library.Resources.Layouts.layout_shuffle.json",
                                               "FENLEDEX.Library.Resources.Layouts.layout_id_photo.json",
                                               "FENLEDEX.Library.Resources.Layouts.layout_single.json",
                                               "FENLEDEX.Library.Resources.Layouts.layout_square_nup.json",
                                               "FENLEDEX.Library.Resources.Layouts.layout_square_single.json"
                                           };
            // レイアウト情報ファイルを読み込む。
            foreach (string fileName in layoutInfoFileNames)
            {
                // Each file must deserialize into a LayoutInfoFile whose entries sit in a
                // top-level layouts array.
                var layoutInfoFile = JSonUtils.DeserializeFromResourceFile<LayoutInfoFile>(fileName);
                foreach (var layoutInfo in layoutInfoFile.Layouts)
                {
                    // The key is built from the entry's own fields, so Get finds this entry only
                    // when it is called with those same four values.
                    _layoutInfos.Add(layoutInfo.MakeKey(), layoutInfo);
                }
            }
        }

    }
}
