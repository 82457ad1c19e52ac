/// <summary>
/// Two-member enums, YesNo in the global namespace and Gender inside Ralvirel.
/// </summary>
public enum YesNo
{
    No, // = 0
    Yes, // = 1
}

namespace Ralvirel
{
    public enum Gender
    {
        Female, // = 0
        Male, // = 1
    }
}
