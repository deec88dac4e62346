/*
 * Holds a numeric CSS value, its absolute or percentage type and its unit; defaults are 0,
 * Absolute and NO. The copy constructor copies all three fields from another instance, which must
 * not be null.
 */
using System;

namespace com.garvilin.Common.HTML
{
    public class CSSNumber
    {
        public  enum NumberType
        {
            Absolute,
            Percentage
        }
        public enum NumberUnit
        {
            NO,
            EM,
            EX,//小文字
            IN,
            CM,
            MM,
            PT,
            PC,
            PX
        }
        public NumberType Type { get; set; } = NumberType.Absolute;
        public double Value { get; set; } = 0;
        public NumberUnit Unit { get; set; } = NumberUnit.NO;

        public CSSNumber()
        {
        }

        public CSSNumber(CSSNumber other)
        {
            this.Type = other.Type;
            this.Value = other.Value;
            this.Unit = other.Unit;
        }
    }
}
