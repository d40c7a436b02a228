/// <summary>
/// Appends a percent sign, so "45" becomes "45%".
/// </summary>
public static class StringExtension
{
    public static string ToStringPercentage(this string value)
    {
        return value + "%";
    }
}
