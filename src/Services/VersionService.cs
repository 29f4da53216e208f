/*
 * Static version constants, which FullLabel combines into a single build string.
 */
namespace Ameko.Services;

public static class VersionService {
    public static string Major      => "1";
    public static string Minor      => "2";
    public static string Patch      => "2";
    public static string DashLabel  => "";
    public static string Branch     => "master";
    public static string ShortSha   => "11a2a4a";
    /// <summary>
    /// An empty Major gives an empty string; otherwise, with DashLabel empty here, the result reads
    /// Major.Minor.Patch+Branch.ShortSha.
    /// </summary>
    public static string FullLabel =>
        string.IsNullOrEmpty(Major)
            ? string.Empty
            : $"{Major}.{Minor}.{Patch}{DashLabel}+{Branch}.{ShortSha}";
}
