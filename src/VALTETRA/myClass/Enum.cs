namespace VALTETRA.myClass
{
    public enum CompareType
    {
        /// <summary>
        /// Values follow the sign of a comparison result (-1, 0, 1), so a result casts to a named
        /// member only when it is exactly -1, 0 or 1; other magnitudes map to no member.
        /// </summary>
        Insert = -1,
        Equal = 0,
        Add = 1,
    }

    /// <summary>
    /// グラデーションタイプ
    /// </summary>
    public enum GradationType
    {
        None,
        Normal,
        Auto,
    }

    public enum Muki
    {
        Yoko,
        Tate,
    }

    /// <summary>
    /// 描画タイプ
    /// </summary>
    public enum OwnerDrawType
    {
        All,
        Back,
        Fore,
        /// <summary>
        /// None is declared last, so the default value of this enum (0) is All, not None.
        /// </summary>
        None
    }

    /// <summary>
    /// 選択中の描画タイプ
    /// </summary>
    public enum SelectDrawType
    {
        All,
        Border,
        Back,
        /// <summary>
        /// None is declared last, so the default value of this enum (0) is All, not None.
        /// </summary>
        None
    }

    /// <summary>
    /// Controlの種類
    /// </summary>
    public enum SetControl
    {
        None,
        CheckBox,
        ComboBox,
        NumberInput,
        TextBox,
    }

    /// <summary>
    /// テキスト表示位置
    /// </summary>
    public enum SetTextPosition
    {
        Left,
        Center,
        Right,
    }

    public enum SortType
    {
        /// <summary>
        /// None is first, so an unset SortType means no sorting.
        /// </summary>
        None,
        Auto,
        Up,
        Down
    }

    /// <summary>
    /// 並び替え対象の種類
    /// </summary>
    public enum SortValueType
    {
        /// <summary>
        /// String.Compare()
        /// </summary>
        Default,
        /// <summary>
        /// string型（Compareで比較）
        /// </summary>
        vstring,
        /// <summary>
        /// int型
        /// </summary>
        vint,
        /// <summary>
        /// double型
        /// </summary>
        vdouble,
        /// <summary>
        /// long型
        /// </summary>
        vlong
    }
}
