using System.Collections.Generic;
using DataContract = System.Runtime.Serialization.DataContractAttribute;
using DataMember = System.Runtime.Serialization.DataMemberAttribute;
using FENLEDEX.Library.Common;
using FENLEDEX.Library.PrintCapabilities;

namespace FENLEDEX.Library.Layout.Information
{
    /// <summary>
    /// シングルトン。
    /// 
    /// 用紙情報ファイルをデシリアライズして用紙情報を返す。
    /// </summary>
    public class PaperInfoGetterService
    {
        private static PaperInfoGetterService _instance;
        private static object _instanceCreateLocker = new object();
        /// <summary>
        /// Stays null until the first Get; the file is read lazily there rather than in the
        /// constructor.
        /// </summary>
        private Dictionary<PaperType, PaperInfo> _paperInfos;

        /// <summary>
        /// シリアライズ用クラス。
        /// </summary>
        [DataContract]
        private class PaperInfoFile
        {
            [DataMember(Name = "papers")]
            public PaperInfo[] Papers { get; set; }
        }

        /// <summary>
        /// PaperInfoGetterService の唯一のインスタンスを取得する。
        /// インスタンスは直接 new せずに Instance からアクセスすることで生成される。
        /// </summary>
        public static PaperInfoGetterService Instance
        {
            get
            {
                lock (_instanceCreateLocker)
                {
                    if (_instance == null)
                    {
                        _instance = new PaperInfoGetterService();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 用紙情報を取得する。
        /// 初回呼び出し時に用紙情報ファイルを読み込み、メモリ上に保持する。
        /// </summary>
        /// <param name="paperType">用紙タイプ</param>
        /// <returns>用紙情報</returns>
        public PaperInfo Get(PaperType paperType)
        {
            // This lazy load is outside the Instance lock, so two threads making the first call at
            // the same time can both read the file; each fills its own dictionary, and the field
            // is set only once that dictionary is complete.
            if (_paperInfos == null)
            {
                var paperInfoFile = JSonUtils.DeserializeFromResourceFile<PaperInfoFile>("FENLEDEX.Library.Resources.Papers.paper.json");
                var paperInfos = new Dictionary<PaperType, PaperInfo>();
                foreach (var paperInfo in paperInfoFile.Papers)
                {
                    // A duplicate paper_type in the file makes Add throw, which breaks every Get.
                    paperInfos.Add(paperInfo.PaperType, paperInfo);
                }
                _paperInfos = paperInfos;
            }
            // The indexer throws KeyNotFoundException for a paper type that is not in the file;
            // unlike LayoutInfoGetterService.Get, this never returns null.
            return _paperInfos[paperType];
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        private PaperInfoGetterService()
        {
        }
    }
}
