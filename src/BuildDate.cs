/// <summary>
/// Exposes one public static string holding the build timestamp text.
/// </summary>
public class BuildDate {

    public static string BUILD_DATE = "2023-12-13-11:17:17";

}
