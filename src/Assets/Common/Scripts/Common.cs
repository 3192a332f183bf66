/// <summary>
/// ゲーム共通の定数
/// </summary>
public static class Common
{
    //選択肢のカーソルが動いた時のSE (sound/SE/ 以下)
    public const string CHOICE_COMMON_SE = "choice";
}
