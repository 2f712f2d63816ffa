// Stand-in for WPF.MDI (the WPF MDI container library, not served by any package registry): only the members SyveDex uses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace WPF.MDI
{
    public enum MdiLayout { Cascade, TileHorizontal, TileVertical }

    /// <summary>Shows its Children as movable, closable windows on a canvas.</summary>
    public class MdiContainer : UserControl
    {
        const double CascadeStep = 24;
        readonly Canvas canvas = new Canvas { ClipToBounds = true };
        readonly List<MdiChild> shown = new List<MdiChild>();
        MdiLayout layout;
        int topZIndex;

        public MdiContainer()
        {
            Content = canvas;
            Children = new ObservableCollection<MdiChild>();
            Children.CollectionChanged += OnChildrenChanged;
        }

        public ObservableCollection<MdiChild> Children { get; private set; }

        /// <summary>Setting it, even to the same value again, arranges the children.</summary>
        public MdiLayout MdiLayout
        {
            get { return layout; }
            set { layout = value; ArrangeChildren(); }
        }

        internal Size AreaSize
        {
            get { return new Size(canvas.ActualWidth, canvas.ActualHeight); }
        }

        internal void BringToFront(MdiChild child)
        {
            Panel.SetZIndex(child, ++topZIndex);
        }

        /// <summary>
        /// Compares Children with the windows on display, so a Reset (Clear) that reports no old
        /// items also closes them. Every child that left gets its Closed event.
        /// </summary>
        void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (MdiChild child in shown.ToArray())
            {
                if (Children.Contains(child))
                    continue;
                shown.Remove(child);
                canvas.Children.Remove(child);
                child.Container = null;
                child.RaiseClosed();
            }
            foreach (MdiChild child in Children)
            {
                if (child == null || shown.Contains(child))
                    continue;
                shown.Add(child);
                child.Container = this;
                if (child.ReadLocalValue(MdiChild.PositionProperty) == DependencyProperty.UnsetValue)
                {
                    double offset = CascadeStep * ((shown.Count - 1) % 10);
                    child.Position = new Point(offset, offset);
                }
                canvas.Children.Add(child);
                BringToFront(child);
            }
        }

        void ArrangeChildren()
        {
            double width = canvas.ActualWidth, height = canvas.ActualHeight;
            int n = Children.Count;
            if (n == 0 || (layout != MdiLayout.Cascade && (width <= 0 || height <= 0)))
                return;
            for (int i = 0; i < n; i++)
            {
                MdiChild child = Children[i];
                child.IsMaximized = false;
                switch (layout)
                {
                    case MdiLayout.Cascade:
                        child.Position = new Point(i * CascadeStep, i * CascadeStep);
                        BringToFront(child);
                        break;
                    case MdiLayout.TileHorizontal:
                        child.Position = new Point(0, i * height / n);
                        child.Width = width;
                        child.Height = height / n;
                        break;
                    case MdiLayout.TileVertical:
                        child.Position = new Point(i * width / n, 0);
                        child.Width = width / n;
                        child.Height = height;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// A window inside an MdiContainer. Its template shows Content through a ContentControl, so the
    /// content's logical parent lies in the template and every template element has this window as
    /// its TemplatedParent.
    /// </summary>
    public class MdiChild : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
            typeof(string), typeof(MdiChild), new PropertyMetadata(""));
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content",
            typeof(UIElement), typeof(MdiChild));
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position",
            typeof(Point), typeof(MdiChild), new PropertyMetadata(new Point(), OnPositionChanged));
        public static readonly DependencyProperty MaximizeBoxProperty = DependencyProperty.Register("MaximizeBox",
            typeof(bool), typeof(MdiChild), new PropertyMetadata(true));
        public static readonly DependencyProperty ResizableProperty = DependencyProperty.Register("Resizable",
            typeof(bool), typeof(MdiChild), new PropertyMetadata(true));

        static readonly ControlTemplate ChildTemplate = BuildTemplate();

        internal MdiContainer Container;
        internal bool IsMaximized;
        Rect restoreBounds;

        /// <summary>Raised by the container when this window leaves its Children.</summary>
        public event RoutedEventHandler Closed;

        public MdiChild()
        {
            Width = 400;
            Height = 300;
            MinWidth = 120;
            MinHeight = 60;
            Background = SystemColors.WindowBrush;
            Template = ChildTemplate;
            ApplyTemplate();
            PreviewMouseDown += (s, e) => BringToFront();
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public UIElement Content
        {
            get { return (UIElement)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>Top-left corner in the container.</summary>
        public Point Position
        {
            get { return (Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public bool MaximizeBox
        {
            get { return (bool)GetValue(MaximizeBoxProperty); }
            set { SetValue(MaximizeBoxProperty, value); }
        }

        public bool Resizable
        {
            get { return (bool)GetValue(ResizableProperty); }
            set { SetValue(ResizableProperty, value); }
        }

        /// <summary>Brings the window to the front and gives it keyboard focus.</summary>
        public new bool Focus()
        {
            BringToFront();
            return base.Focus();
        }

        /// <summary>Removes the window from its container, which raises Closed.</summary>
        public void Close()
        {
            if (Container != null)
                Container.Children.Remove(this);
        }

        internal void RaiseClosed()
        {
            RoutedEventHandler handler = Closed;
            if (handler != null)
                handler(this, new RoutedEventArgs());
        }

        void BringToFront()
        {
            if (Container != null)
                Container.BringToFront(this);
        }

        static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (Point)e.NewValue;
            Canvas.SetLeft((UIElement)d, p.X);
            Canvas.SetTop((UIElement)d, p.Y);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ((Thumb)GetTemplateChild("PART_Title")).DragDelta += (s, e) =>
            {
                if (!IsMaximized)
                    Position = new Point(Math.Max(0, Position.X + e.HorizontalChange), Math.Max(0, Position.Y + e.VerticalChange));
            };
            ((Thumb)GetTemplateChild("PART_Grip")).DragDelta += (s, e) =>
            {
                Width = Math.Max(MinWidth, ActualWidth + e.HorizontalChange);
                Height = Math.Max(MinHeight, ActualHeight + e.VerticalChange);
            };
            ((Button)GetTemplateChild("PART_Maximize")).Click += (s, e) => ToggleMaximize();
            ((Button)GetTemplateChild("PART_Close")).Click += (s, e) => Close();
        }

        void ToggleMaximize()
        {
            if (Container == null)
                return;
            if (IsMaximized)
            {
                Position = restoreBounds.Location;
                Width = restoreBounds.Width;
                Height = restoreBounds.Height;
            }
            else
            {
                restoreBounds = new Rect(Position, new Size(ActualWidth, ActualHeight));
                Position = new Point();
                Width = Container.AreaSize.Width;
                Height = Container.AreaSize.Height;
            }
            IsMaximized = !IsMaximized;
        }

        /// <summary>
        /// Border > DockPanel > (title bar, Grid > (ContentControl, resize grip)). No UserControl
        /// lies between the ContentControl and the template root.
        /// </summary>
        static ControlTemplate BuildTemplate()
        {
            var title = new FrameworkElementFactory(typeof(TextBlock));
            title.SetValue(TextBlock.TextProperty, new TemplateBindingExtension(TitleProperty));
            title.SetValue(TextBlock.ForegroundProperty, Brushes.White);
            title.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            title.SetValue(MarginProperty, new Thickness(6, 4, 52, 4));
            title.SetValue(IsHitTestVisibleProperty, false);

            var buttons = new FrameworkElementFactory(typeof(StackPanel));
            buttons.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            buttons.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            buttons.AppendChild(MakeButton("PART_Maximize", "\u25A1", VisibleWhen("MaximizeBox")));
            buttons.AppendChild(MakeButton("PART_Close", "\u00D7", null));

            var bar = new FrameworkElementFactory(typeof(Grid));
            bar.SetValue(DockPanel.DockProperty, Dock.Top);
            bar.AppendChild(MakeThumb("PART_Title", Brushes.SteelBlue));
            bar.AppendChild(title);
            bar.AppendChild(buttons);

            var content = new FrameworkElementFactory(typeof(ContentControl));
            content.SetValue(ContentControl.ContentProperty, new TemplateBindingExtension(ContentProperty));
            content.SetValue(FocusableProperty, false);

            var grip = MakeThumb("PART_Grip", Brushes.DarkGray);
            grip.SetValue(WidthProperty, 10.0);
            grip.SetValue(HeightProperty, 10.0);
            grip.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            grip.SetValue(VerticalAlignmentProperty, VerticalAlignment.Bottom);
            grip.SetValue(CursorProperty, Cursors.SizeNWSE);
            grip.SetBinding(VisibilityProperty, VisibleWhen("Resizable"));

            var body = new FrameworkElementFactory(typeof(Grid));
            body.AppendChild(content);
            body.AppendChild(grip);

            var dock = new FrameworkElementFactory(typeof(DockPanel));
            dock.AppendChild(bar);
            dock.AppendChild(body);

            var root = new FrameworkElementFactory(typeof(Border));
            root.SetValue(Border.BorderBrushProperty, Brushes.SteelBlue);
            root.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            root.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            root.AppendChild(dock);

            var template = new ControlTemplate(typeof(MdiChild)) { VisualTree = root };
            template.Seal();
            return template;
        }

        static FrameworkElementFactory MakeButton(string name, string text, Binding visibility)
        {
            var button = new FrameworkElementFactory(typeof(Button), name);
            button.SetValue(ContentControl.ContentProperty, text);
            button.SetValue(WidthProperty, 22.0);
            button.SetValue(MarginProperty, new Thickness(0, 2, 2, 2));
            button.SetValue(PaddingProperty, new Thickness(0));
            button.SetValue(FocusableProperty, false);
            if (visibility != null)
                button.SetBinding(VisibilityProperty, visibility);
            return button;
        }

        static FrameworkElementFactory MakeThumb(string name, Brush brush)
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, brush);
            var thumb = new FrameworkElementFactory(typeof(Thumb), name);
            thumb.SetValue(TemplateProperty, new ControlTemplate(typeof(Thumb)) { VisualTree = border });
            return thumb;
        }

        static Binding VisibleWhen(string property)
        {
            return new Binding(property) { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() };
        }
    }
}
