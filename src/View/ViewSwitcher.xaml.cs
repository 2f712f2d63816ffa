/*
 * Hosts MDI child windows and keeps a Windows menu in step with them. Whenever the child
 * collection changes, the menu is rebuilt from scratch. It is hidden when there are no children;
 * otherwise it lists one item per child that focuses that window, followed by cascade, tile
 * horizontal, tile vertical and close-all commands.
 */
namespace SyveDex.View
{
    using SyveDex.Utilities;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ViewSwitcher.xaml
    /// </summary>
    public partial class ViewSwitcher : UserControl
    {
        public ViewSwitcher()
        {
            InitializeComponent();
            XmlLocalizationUtil.SwitchLanguageDefault(this);
            this.WindowsMenu.Visibility = Visibility.Hidden;
            this.MenuBorder.Visibility = Visibility.Hidden;
            // Any add or remove of a child rebuilds the whole menu.
            this.Container.Children.CollectionChanged += (o, e) => { this.Menu_RefreshWindows(); };
        }
        public void Menu_RefreshWindows()
        {
            if (this.Container.Children.Count == 0)
            {
                this.WindowsMenu.Visibility = Visibility.Hidden;
                this.MenuBorder.Visibility = Visibility.Hidden;
                this.WindowsMenu.Items.Clear();
                return;
            }
            this.MenuBorder.Visibility = Visibility.Visible;
            this.WindowsMenu.Visibility = Visibility.Visible;
            this.WindowsMenu.Items.Clear();
            MenuItem subItem;
            for (int i = 0; i < this.Container.Children.Count; i++)
            {
                // A fresh local on each pass, so each click handler focuses its own child and not
                // the last one in the loop.
                var child = Container.Children[i];
                subItem = new MenuItem() { Header = child.Title };
                subItem.Click += (o, e) => { child.Focus(); };
                this.WindowsMenu.Items.Add(subItem);
            }
            // Header texts are looked up with SplashScreen.LanguageTag on each rebuild, so a
            // language change shows here only at the next rebuild.
            var resource = XmlLocalizationUtil.GetResourceDictionaryByLanguageFlag(SyveDex.SplashScreen.LanguageTag);
            this.MenuHeader.Content = resource["296_ViewSwitcher"];
            this.WindowsMenu.Items.Add(new Separator());
            this.WindowsMenu.Items.Add(subItem = new MenuItem() { Header = resource["297_ViewSwitcher"] });
            subItem.Click += (o, e) => { this.Container.MdiLayout = WPF.MDI.MdiLayout.Cascade; };
            this.WindowsMenu.Items.Add(subItem = new MenuItem() { Header = resource["298_ViewSwitcher"] });
            subItem.Click += (o, e) => { this.Container.MdiLayout = WPF.MDI.MdiLayout.TileHorizontal; };
            this.WindowsMenu.Items.Add(subItem = new MenuItem() { Header = resource["299_ViewSwitcher"] });
            subItem.Click += (o, e) => { this.Container.MdiLayout = WPF.MDI.MdiLayout.TileVertical; };
            this.WindowsMenu.Items.Add(new Separator());
            this.WindowsMenu.Items.Add(subItem = new MenuItem() { Header = resource["300_ViewSwitcher"] });
            // Clearing the children raises CollectionChanged, which runs this method again and
            // hides the menu.
            subItem.Click += (o, e) => { this.Container.Children.Clear(); };
        }
    }
}
