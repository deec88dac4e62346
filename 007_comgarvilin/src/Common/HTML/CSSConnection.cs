/*
 * Edge to the state Next, carrying the step's specificity weight.
 */
namespace com.garvilin.Common.HTML
{
    public class CSSConnection
    {
        public int Specificity { get; set; } = 0;
        // 次の遷移先
        public CSSAutomaton Next { get; set; }
    }
}
