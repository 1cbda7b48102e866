// Stand-in for Mono.Android's options menu: IMenu, IMenuItem and MenuInflater, which reads the
// app's menu files (Resources/menu/<name>.xml: items with android:id and android:title).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Items sit in one flat list searched by id. Unlike Android, Inflate also flattens nested
    /// submenu items into this menu and reads only id, title and visible.
    /// </summary>
    public interface IMenu
    {
        IMenuItem FindItem(int id);
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
    }

    internal class Menu : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
    }

    internal class MenuItem : Java.Lang.Object, IMenuItem
    {
        public MenuItem(int id, string title) { ItemId = id; Title = title; }
        public int ItemId { get; }
        internal string Title { get; }
        public bool IsVisible { get; private set; } = true;
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
    }

    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            var items = ((Menu)menu).Items;
            foreach (var element in ResourceTable.Xml("menu", menuRes).Descendants("item"))
            {
                var attrs = new XmlAttributeSet(element);
                var item = new MenuItem(ResourceTable.IdOfReference(attrs.Android("id") ?? "@+id/"), ResourceTable.Resolve(attrs.Android("title")));
                item.SetVisible(attrs.Android("visible") != "false");
                items.Add(item);
            }
        }
    }
}
