/*
 * Defines command palette results that either run a command or refer to a document, each with
 * equality reduced to one identifying field.
 */
using System.Windows.Input;

namespace Ameko.DataModels;

public abstract record CommandPaletteResult;

public record CommandCommandPaletteResult(string Key, ICommand Command) : CommandPaletteResult
{
    public override string ToString() => Key;
    /// <summary>
    /// Equality compares Key only, so two entries with the same key but different commands count as
    /// equal.
    /// </summary>
    public virtual bool Equals(CommandCommandPaletteResult? other) => Key == other?.Key;
    public override int GetHashCode() => Key.GetHashCode();
};

public record DocumentCommandPaletteResult(string Key, string Name, int Id) : CommandPaletteResult
{
    /// <summary>
    /// For example, Name "a" with Key "b" shows "a (b)"; an empty Key shows just "a".
    /// </summary>
    public override string ToString() => string.IsNullOrEmpty(Key) ? Name : $"{Name} ({Key})";
    /// <summary>
    /// Equality uses Id alone, ignoring Key and Name.
    /// </summary>
    public virtual bool Equals(DocumentCommandPaletteResult? other) => Id == other?.Id;
    public override int GetHashCode() => Id.GetHashCode();
}
