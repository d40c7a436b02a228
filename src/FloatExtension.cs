/// <summary>
/// Formats floats for display: "F" gives two decimals, a percentage is built from that, or the
/// value is cut toward zero.
/// </summary>
public static class FloatExtension
{
   public static string ToStringPercentage(this float value)
   {
      return StringExtension.ToStringPercentage(value.ToString("F"));
   }

   public static string ToRoundString(this float value)
   {
      return value.ToString("F");
   }

   public static string ToRoundStringNoFloat(this float value)
   {
      return ((int)value).ToString();
   }
}
