namespace com.garvilin.Common.HTML
{
    /// <summary>
    /// CSSの値
    /// </summary>
    /// <typeparam name="T">型</typeparam>
    public class CSSValue<T>
    {
        /// <summary>
        /// 値タイプ
        /// </summary>
        public enum ValueType { NotSpecified, Inherit, Value };

        /// <summary>
        /// 値のタイプ
        /// </summary>
        public ValueType Type { get; set; }

        /// <summary>
        /// 値
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// 不変フラグ
        /// </summary>
        public bool Important { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CSSValue()
        {
            // A new value starts as not specified, so any later Replace takes effect.
            Type = ValueType.NotSpecified;
            Value = default(T);
            Important = false;
        }

        /// <summary>
        /// 置き換え
        /// </summary>
        /// <param name="value">値</param>
        public void Replace(CSSValue<T> value)
        {
            // An important value is kept when the incoming one is not important. An important
            // incoming value always overwrites, even another important one.
            if (Important && !value.Important)
            {
                return;
            }

            Type = value.Type;
            Value = value.Value;
            Important = value.Important;
        }
    }
}
