/*
 * Attaches behaviours to UI elements: each element gets one behaviour collection, kept in a weak
 * table keyed by the element so it lives only as long as the element, and adding a behaviour
 * attaches it at once. Two behaviours are given, one reporting dropped files and one reporting an
 * item dropped onto another item of an ItemsControl.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace libthemes.Interactivity
{
    public abstract class Behavior
    {
        public abstract void Attach(UIElement element);
    }

    public class BehaviorCollection : Collection<Behavior>
    {
        private readonly UIElement _owner;

        public BehaviorCollection(UIElement owner) => _owner = owner;

        /// <summary>
        /// Add goes through InsertItem, so a behaviour is attached when it is added.
        /// </summary>
        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(_owner);
        }
    }

    public static class Interaction
    {
        private static readonly ConditionalWeakTable<UIElement, BehaviorCollection> Behaviors = new ConditionalWeakTable<UIElement, BehaviorCollection>();

        public static BehaviorCollection GetBehaviors(UIElement obj) => Behaviors.GetValue(obj, o => new BehaviorCollection(o));
    }

    public class FileDragDropBehavior : Behavior
    {
        public event Action<string[]> FilesDropped;

        public override void Attach(UIElement element)
        {
            element.AllowDrop = true;
            element.Drop += (s, e) =>
            {
                // Drops that carry no file list are ignored and left unhandled.
                if (!(e.Data.GetData(DataFormats.FileDrop) is string[] files)) return;
                e.Handled = true;
                FilesDropped?.Invoke(files);
            };
        }
    }

    public class ItemsControlDragDropBehavior : Behavior
    {
        public event Action<object, object> DropInitiated;
        private object _dragged;

        public override void Attach(UIElement element)
        {
            var items = ((ItemsControl)element).Items;
            element.AllowDrop = true;
            // Remembers the data item under the pointer at press time; the preview event fires
            // before child controls can handle the press.
            element.PreviewMouseLeftButtonDown += (s, e) => _dragged = (e.OriginalSource as FrameworkElement)?.DataContext;
            element.MouseMove += (s, e) =>
            {
                if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed || !items.Contains(_dragged)) return;
                // DoDragDrop blocks until the drop ends, so the Drop handler still sees _dragged;
                // it is cleared afterwards.
                DragDrop.DoDragDrop(element, _dragged, DragDropEffects.Move);
                _dragged = null;
            };
            element.Drop += (s, e) =>
            {
                var target = (e.OriginalSource as FrameworkElement)?.DataContext;
                // Dropping outside the items or on the dragged item itself does nothing.
                if (items.Contains(_dragged) && items.Contains(target) && target != _dragged) DropInitiated?.Invoke(_dragged, target);
            };
        }
    }
}
