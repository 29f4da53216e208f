/*
 * Holds one help entry: a display name and its content, both required.
 */
namespace Ameko.DataModels
{
    public class AmekoHelp
    {
        public required string DisplayName { get; init; }
        public required string Content { get; init; }
    }
}
