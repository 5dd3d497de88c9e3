namespace EvbeVo.v2.Client.BusinessLogic.Interfaces
{
    /// <summary>
    /// Marks a view model that lives once for the whole run: the navigation neither disposes it
    /// nor unbinds its page when the page is popped.
    /// </summary>
    public interface IIsSingleton
    {
    }
}
