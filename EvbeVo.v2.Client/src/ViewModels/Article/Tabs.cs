/*
 * Numbers three internal tabs from 0: articles, categories and shopping cart.
 */
namespace EvbeVo.v2.Client.ViewModels.Article
{
    internal enum Tabs
    {
        Articles = 0,
        Categories = 1,
        ShoppingCart = 2,
    }
}
