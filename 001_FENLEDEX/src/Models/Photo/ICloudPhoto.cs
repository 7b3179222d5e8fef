namespace FENLEDEX.Models.Photo
{
    /// <summary>
    /// クラウドの一覧に並ぶ項目（写真 IPhoto / アルバム PhotoLocation）を表すマーカー
    /// </summary>
    public interface ICloudPhoto
    {
    }
}
