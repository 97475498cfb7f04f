// Stand-in for the Windows Phone 8 framework, which exists only on a phone: the types and members
// that the main page uses, and what the phone does for it (XAML loading, navigation, launching).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public class FrameworkElement
    {
        private object dataContext;

        // Property name to binding path, from the XAML's {Binding Path} attributes.
        internal Dictionary<string, string> Bindings = new Dictionary<string, string>();

        internal FrameworkElement Parent;

        // As on the phone, an element without its own DataContext uses its parent's.
        public object DataContext
        {
            get { return dataContext ?? Parent?.DataContext; }
            set { dataContext = value; }
        }

        public Visibility Visibility { get; set; }

        // A bound property is read from the DataContext each time, so it follows later changes.
        protected object Read(string property, object value)
        {
            string path;
            if (!Bindings.TryGetValue(property, out path))
            {
                return value;
            }
            return DataContext?.GetType().GetProperty(path).GetValue(DataContext);
        }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public bool Terminated { get; private set; }

        /// <summary>
        /// Here Terminate only sets Terminated, a property the real Application lacks. On the
        /// phone, Terminate ends the app at once.
        /// </summary>
        public void Terminate()
        {
            Terminated = true;
        }

        // The uri has the form "/Assembly;component/Path", Path being the resource's name.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var parts = resourceLocator.OriginalString.Split(";component/");
            var xaml = XElement.Load(Assembly.Load(parts[0].TrimStart('/')).GetManifestResourceStream(parts[1]));
            var page = (Microsoft.Phone.Controls.PhoneApplicationPage)component;
            page.Load(xaml, page);
        }
    }
}

namespace System.Windows.Controls
{
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class Panel : FrameworkElement
    {
        public List<object> Children { get; } = new List<object>();
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class TextBlock : FrameworkElement
    {
        private string text;

        public string Text
        {
            get { return (string)Read(nameof(Text), text); }
            set { text = value; }
        }
    }

    public class Button : FrameworkElement
    {
        public event EventHandler<RoutedEventArgs> Click;

        /// <summary>
        /// In this stub, Tap is a method that raises Click. On the phone, Tap is an event of the
        /// element, raised by the touch itself.
        /// </summary>
        public void Tap()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class ListBox : FrameworkElement
    {
        private int selectedIndex = -1;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)Read(nameof(ItemsSource), null); }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            // SelectionChanged is raised on every set, even when the index is unchanged. A real
            // ListBox raises it only when the selection actually changes.
            set
            {
                selectedIndex = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
            }
        }

        public object SelectedItem
        {
            get { return selectedIndex < 0 ? null : ItemsSource.Cast<object>().ElementAt(selectedIndex); }
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationService
    {
        private readonly Stack<Uri> backStack = new Stack<Uri>();

        public Uri CurrentSource { get; private set; }

        public bool CanGoBack
        {
            get { return backStack.Count > 0; }
        }

        /// <summary>
        /// The address changes at once and no page method is called. On the phone, navigation
        /// completes later and the new page gets OnNavigatedTo.
        /// </summary>
        public void Navigate(Uri source)
        {
            if (CurrentSource != null)
            {
                backStack.Push(CurrentSource);
            }
            CurrentSource = source;
        }

        public void RemoveBackEntry()
        {
            backStack.Pop();
        }

        internal void GoBack()
        {
            CurrentSource = backStack.Pop();
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;

        public List<ApplicationBarMenuItem> MenuItems { get; } = new List<ApplicationBarMenuItem>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        public void Tap()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : FrameworkElement
    {
        private readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public ApplicationBar ApplicationBar { get; set; }

        public NavigationService NavigationService { get; } = new NavigationService();

        public object FindName(string name)
        {
            return names.GetValueOrDefault(name);
        }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        // What the phone does when it opens this page at an address.
        public void Open(Uri uri)
        {
            NavigationService.Navigate(uri);
            OnNavigatedTo(new NavigationEventArgs());
        }

        // The hardware back key: unless the page cancels, go back, or with nothing to go back to, end the app.
        public void PressBack()
        {
            var e = new CancelEventArgs();
            OnBackKeyPress(e);
            if (e.Cancel)
            {
                return;
            }
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            else
            {
                Application.Current.Terminate();
            }
        }

        // Builds the children of a XAML element into target; "Owner.Property" elements set that property.
        internal void Load(XElement xaml, object target)
        {
            foreach (var child in xaml.Elements())
            {
                var property = child.Name.LocalName.Split('.');
                var element = Create(property.Length > 1 ? child.Elements().First() : child);
                if (property.Length > 1)
                {
                    target.GetType().GetProperty(property[1]).SetValue(target, element);
                }
                else if (target is ApplicationBar)
                {
                    ((ApplicationBar)target).MenuItems.Add((ApplicationBarMenuItem)element);
                }
                else
                {
                    ((FrameworkElement)element).Parent = (FrameworkElement)target;
                    (target as Panel)?.Children.Add(element);
                }
            }
        }

        private object Create(XElement xaml)
        {
            var type = typeof(PhoneApplicationPage).Assembly.GetTypes().First(t => t.Name == xaml.Name.LocalName);
            var element = Activator.CreateInstance(type);
            foreach (var attribute in xaml.Attributes())
            {
                var name = attribute.Name.LocalName;
                var value = attribute.Value;
                var handler = type.GetEvent(name);
                if (name == "Name")
                {
                    names[value] = element;
                }
                else if (value.StartsWith("{Binding "))
                {
                    ((FrameworkElement)element).Bindings[name] = value.Substring(9).TrimEnd('}');
                }
                else if (handler != null)
                {
                    handler.AddEventHandler(element, Delegate.CreateDelegate(handler.EventHandlerType, this, value));
                }
                else
                {
                    var property = type.GetProperty(name);
                    property.SetValue(element, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value));
                }
            }
            Load(xaml, element);
            return element;
        }
    }
}

namespace Windows.System
{
    public static class Launcher
    {
        // URI schemes of the applications installed on the phone.
        public static List<string> InstalledSchemes = new List<string>();

        /// <summary>
        /// Nothing is launched here: the result only says whether the scheme is listed in
        /// InstalledSchemes, whereas the phone starts the app registered for that scheme.
        /// </summary>
        public static Task<bool> LaunchUriAsync(Uri uri)
        {
            return Task.FromResult(InstalledSchemes.Contains(uri.Scheme));
        }
    }
}

// Namespaces that the generated page code imports and calls nothing from.
namespace System.Windows.Ink { }
namespace System.Windows.Interactivity { }
namespace System.Windows.Media.Animation { }
namespace FTDComponent { }
