/*
 * Carries an integer Id, assigned once by an expression-bodied constructor.
 */
namespace Ameko.Messages;

public class SelectFolderMessage
{
    public SelectFolderMessage(int id) => Id = id;
    public int Id { get; }
}
