/*
 * Turns the children of each sitemap node titled title into hyperlink items, clearing Items first
 * so repeat calls don't stack.
 */
using System.Web;
using System.Web.UI.WebControls;

namespace FTWebControl;

// The links under the Web.sitemap node of a title.
public class PageMenu : BulletedList
{
    public void CreatePageMenu(string title)
    {
        DisplayMode = BulletedListDisplayMode.HyperLink;
        Items.Clear();
        SiteMapNodeCollection nodes = new SiteMapNodeCollection(SiteMap.RootNode.GetAllNodes());
        // GetAllNodes leaves out the root itself, so the root is added here to be searched too.
        nodes.Add(SiteMap.RootNode);
        foreach (SiteMapNode node in nodes)
        {
            if (node.Title == title)
            {
                foreach (SiteMapNode child in node.ChildNodes)
                    Items.Add(new ListItem(child.Title, child.Url));
            }
        }
    }
}
