// Stands in for Silverlight's XAML reader: builds what the game's views use from the XAML embedded in the assembly.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Xml.Linq;

namespace System.Windows
{
    static class XamlLoader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly Dictionary<string, Type> presentationTypes = typeof(Application).Assembly.GetTypes()
            .Where(t => t.IsPublic && t.Namespace.StartsWith("System.Windows"))
            .ToDictionary(t => t.Name);

        // Reads /Assembly;component/File.xaml into component, which starts a namescope of its own
        public static void Load(object component, Uri resourceLocator)
        {
            string location = resourceLocator.OriginalString;
            var assembly = component.GetType().Assembly;
            using var stream = assembly.GetManifestResourceStream(location.Substring(location.IndexOf(";component/") + ";component/".Length));
            var scope = new Dictionary<string, object>();
            if (component is FrameworkElement element)
                element.NameScope = scope;
            Fill(component, XElement.Load(stream), scope, assembly);
        }

        static object Create(XElement xml, Dictionary<string, object> scope, Assembly assembly)
        {
            object created = Activator.CreateInstance(FindType(xml.Name, assembly));
            // A user control that loaded its own XAML keeps the namescope it started
            if (created is FrameworkElement element && element.NameScope == null)
                element.NameScope = scope;
            Fill(created, xml, scope, assembly);
            return created;
        }

        static void Fill(object target, XElement xml, Dictionary<string, object> scope, Assembly assembly)
        {
            foreach (var attribute in xml.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name != Xaml + "Class"))
            {
                string name = attribute.Name.LocalName;
                if (attribute.Name == Xaml + "Name")
                {
                    scope[attribute.Value] = target;
                    if (target is FrameworkElement element)
                        element.Name = attribute.Value;
                }
                else if (name.Contains('.'))
                {
                    // Attached property: Owner.Property through the owner's static SetProperty
                    string[] parts = name.Split('.');
                    var owner = FindType(XName.Get(parts[0], attribute.Name.NamespaceName == "" ? Presentation : attribute.Name.NamespaceName), assembly);
                    var setter = owner.GetMethod("Set" + parts[1]);
                    setter.Invoke(null, new[] { target, Convert(attribute.Value, setter.GetParameters()[1].ParameterType) });
                }
                else
                {
                    // Markup extensions in braces such as {StaticResource} are not evaluated;
                    // their text is converted like any other value.
                    var property = target.GetType().GetProperty(name);
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
                }
            }

            foreach (var child in xml.Elements())
            {
                if (child.Name.LocalName == "Interaction.Behaviors")
                {
                    foreach (var behavior in child.Elements())
                        Interaction.GetBehaviors((UIElement)target).Add((Behavior)Create(behavior, scope, assembly));
                }
                else if (child.Name.LocalName.Contains('.'))
                {
                    // Other property elements (Resources) hold objects that are only looked up by name
                    foreach (var resource in child.Elements())
                        Create(resource, scope, assembly);
                }
                else
                {
                    var content = (FrameworkElement)Create(child, scope, assembly);
                    if (target is Canvas canvas)
                        canvas.Children.Add(content);
                    else
                    {
                        content.Parent = (FrameworkElement)target;
                        ((UserControl)target).Content = content;
                    }
                }
            }
        }

        // The default namespace names the stand-in's types; clr-namespace: prefixes name the game's or the stand-in's
        static Type FindType(XName name, Assembly assembly)
        {
            if (name.NamespaceName == Presentation)
                return presentationTypes[name.LocalName];
            string clrNamespace = name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0];
            string fullName = clrNamespace + "." + name.LocalName;
            return assembly.GetType(fullName) ?? typeof(Application).Assembly.GetType(fullName, true);
        }

        /// <summary>
        /// Only Uri, enums, object and types System.Convert can parse are handled. Silverlight's
        /// parser also applies type converters, such as those for brushes and thicknesses, and such
        /// properties throw here.
        /// </summary>
        static object Convert(string value, Type type)
        {
            if (type == typeof(Uri))
                return new Uri(value, UriKind.RelativeOrAbsolute);
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type == typeof(object))
                return value;
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
