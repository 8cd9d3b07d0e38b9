// Stand-in for the maker's NotateXpress annotation SDK, which ZonalOCR (ImagePreviewer) uses to
// draw, move and select the rectangular zones of a template over the image viewer, and which the
// tree lacks. Only the members the product calls. The layers keep their elements and raise the
// added/deleted events when the product changes them; drawing with the mouse on the viewer's window
// is the engine's work and does not happen here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Drarivan.NotateXpressSdk
{
    public enum AnnotationTool { None, Rectangle, Text }

    public enum BackStyle { Transparent, Opaque, Translucent }

    public enum TextJustification { TopLeft, Center, Right }

    public enum MenuType { ElementContextMenu, ToolbarContextMenu }

    public enum AutoSize { None, ToBoundingRectangle, ToText }

    /// <summary>An annotation on a layer.</summary>
    public abstract class Element : IDisposable
    {
        public string UserString { get; set; }
        public Rectangle BoundingRectangle { get; set; }
        public bool Locked { get; set; }
        public bool Selected { get; set; }
        public bool ShowHandles { get; set; } = true;
        public bool Moveable { get; set; } = true;
        public Color PenColor { get; set; }
        public int PenWidth { get; set; } = 1;

        public void Dispose()
        {
        }
    }

    public class RectangleTool : Element
    {
        public Color FillColor { get; set; }
        public BackStyle BackStyle { get; set; }
    }

    public class TextTool : Element
    {
        public string Text { get; set; }
        public Font TextFont { get; set; }
        public Color TextColor { get; set; }
        public Color BackColor { get; set; }
        public TextJustification TextJustification { get; set; }
        public AutoSize AutoSize { get; set; }
    }

    public class AnnotationAddedEventArgs : EventArgs
    {
        public AnnotationAddedEventArgs(Element element) { Element = element; }
        public Element Element { get; private set; }
    }

    public class AnnotationDeletedEventArgs : EventArgs
    {
        public AnnotationDeletedEventArgs(Element element) { Element = element; }
        public Element Element { get; private set; }
    }

    public class AnnotationMovedEventArgs : EventArgs
    {
        public AnnotationMovedEventArgs(Element element) { Element = element; }
        public Element Element { get; private set; }
    }

    public class AnnotationSelectedEventArgs : EventArgs
    {
        public AnnotationSelectedEventArgs(Element element) { Element = element; }
        public Element Element { get; private set; }
    }

    /// <summary>The defaults given to rectangles drawn with the toolbar.</summary>
    public class RectangleToolbarDefaults
    {
        public Color FillColor { get; set; }
        public Color PenColor { get; set; }
        public int PenWidth { get; set; }
        public BackStyle BackStyle { get; set; }
        public string UserString { get; set; }
    }

    public class Toolbar
    {
        public bool Visible { get; set; }
        public AnnotationTool Selected { get; set; }
        public RectangleToolbarDefaults RectangleToolbarDefaults { get; } = new RectangleToolbarDefaults();
    }

    /// <summary>The elements of a layer; adding and removing raise the owner's events.</summary>
    public class ElementCollection : IEnumerable<Element>
    {
        private readonly List<Element> elements = new List<Element>();
        internal Layer Owner;

        public int Count { get { return elements.Count; } }

        public void Add(Element element)
        {
            elements.Add(element);
            Owner?.Owner?.RaiseAdded(element);
        }

        public void Remove(Element element)
        {
            if (elements.Remove(element))
            {
                Owner?.Owner?.RaiseDeleted(element);
            }
        }

        public void Clear()
        {
            foreach (var element in elements.ToArray())
            {
                Remove(element);
            }
        }

        public void SelectAll(bool selected)
        {
            foreach (var element in elements)
            {
                element.Selected = selected;
            }
        }

        public IEnumerator<Element> GetEnumerator() { return elements.ToList().GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Layer : IDisposable
    {
        internal NotateXpress Owner;

        public Layer()
        {
            Elements = new ElementCollection { Owner = this };
        }

        public bool Active { get; set; }
        public ElementCollection Elements { get; private set; }
        public Toolbar Toolbar { get; } = new Toolbar();

        /// <summary>Makes this the layer the engine draws on; there is no drawing here.</summary>
        public void Select()
        {
        }

        public void Dispose()
        {
        }
    }

    public class LayerCollection : IEnumerable<Layer>
    {
        private readonly List<Layer> layers = new List<Layer>();
        private readonly NotateXpress owner;

        internal LayerCollection(NotateXpress owner) { this.owner = owner; }

        public void Add(Layer layer)
        {
            layer.Owner = owner;
            layers.Add(layer);
        }

        public IEnumerator<Layer> GetEnumerator() { return layers.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class NotateXpress : IDisposable
    {
        public NotateXpress()
        {
            Layers = new LayerCollection(this);
        }

        /// <summary>The window the annotations are drawn on (the image viewer's handle).</summary>
        public IntPtr ClientWindow { get; set; }
        public bool AllowPaint { get; set; }
        public LayerCollection Layers { get; private set; }

        public event EventHandler<AnnotationAddedEventArgs> AnnotationAdded;
        public event EventHandler<AnnotationDeletedEventArgs> AnnotationDeleted;
        public event EventHandler<AnnotationMovedEventArgs> AnnotationMoved;
        public event EventHandler<AnnotationSelectedEventArgs> AnnotationSelected;

        /// <summary>Shows or hides an item of one of the engine's context menus; there are no menus here.</summary>
        public void MenuSetItemVisible(MenuType menu, int subMenu, int item, int subItem, bool visible, bool enabled)
        {
        }

        internal void RaiseAdded(Element element) { AnnotationAdded?.Invoke(this, new AnnotationAddedEventArgs(element)); }

        internal void RaiseDeleted(Element element) { AnnotationDeleted?.Invoke(this, new AnnotationDeletedEventArgs(element)); }

        public void Dispose()
        {
        }
    }
}
