/*
 * Contract exposing a read-only flag saying whether an instance is a folder.
 */
namespace EvbeVo.v2.Client.Extensions.Selectors
{
    public interface IItemOrFolderType
    {
        bool IsFolder { get; }
    }
}
