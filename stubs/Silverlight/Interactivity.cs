// Stands in for the System.Windows.Interactivity behaviours that Silverlight's designer tools ship.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public abstract class Behavior
    {
        internal abstract void Attach(UIElement element);
        internal abstract void Detach();
    }

    public abstract class Behavior<T> : Behavior where T : UIElement
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        internal override void Attach(UIElement element)
        {
            // A behaviour already attached to another element is simply moved here; the
            // Interactivity library throws instead.
            AssociatedObject = (T)element;
            OnAttached();
        }

        internal override void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }
    }

    // Adding a behaviour attaches it to the element, removing it detaches it
    public class BehaviorCollection : Collection<Behavior>
    {
        readonly UIElement element;

        internal BehaviorCollection(UIElement element)
        {
            this.element = element;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(element);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }

    public static class Interaction
    {
        public static BehaviorCollection GetBehaviors(UIElement element)
        {
            return element.Behaviors ??= new BehaviorCollection(element);
        }
    }
}
