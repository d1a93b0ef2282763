/*
 * A node in a tree of rectangular interface elements whose Position is relative to its Parent,
 * with absolute coordinates found by walking up the Parent chain. Draw paints an optional
 * background and then each visible child clipped to its own rectangle, while Update recurses
 * through all children. Mouse move, down, up, click and double click descend to the last-added
 * enabled child that contains the point. An element's own handler runs only where no child took
 * the event. AddChild wires Parent before calling Init, and RemoveAllChildren detaches each child
 * before calling Terminate.
 */
using System;
using System.Collections.Generic;
using TDCore;
using TDMaths;

namespace TDGUI
{
    public class UIElement
    {
        /// <summary>
        /// Offset relative to Parent, or to the screen when Parent is null; AbsPosition and every
        /// drawing and hit test build on it.
        /// </summary>
        public virtual Vector2 Position
        {
            get { return position_; }
            set { position_ = value; }
        }

        /// <summary>
        /// Adds this element's Position to the Parent's AbsPosition, recursing up the chain.
        /// Example: a child at (20,20) under a root parent at (100,50) reports (120,70).
        /// </summary>
        public Vector2 AbsPosition
        {
            get
            {
                Vector2 pos = position_;
                if (Parent != null)
                {
                    pos += Parent.AbsPosition;
                }
                return pos;
            }
            // Converts a screen position back to a parent-relative one through the Position
            // setter, so overrides of Position still run. Setting (120,70) under a parent at
            // (100,50) stores (20,20).
            set
            {
                if (Parent != null)
                {
                    Position = value - Parent.AbsPosition;
                }
                else
                {
                    Position = value;
                }
            }
        }

        public virtual float Width
        {
            get { return width_; }
            set { width_ = value; }
        }

        public virtual float Height
        {
            get { return height_; }
            set { height_ = value; }
        }

        /// <summary>
        /// Offsets AbsPosition by half of Width and Height, so the default 50 by 50 element at
        /// (0,0) centres at (25,25). The setter moves the element and keeps its size.
        /// </summary>
        public virtual Vector2 AbsCenter
        {
            get
            {
                return AbsPosition + new Vector2(Width / 2, Height / 2);
            }
            set
            {
                AbsPosition = value - new Vector2(Width / 2, Height / 2);
            }
        }

        protected Vector2 position_;
        protected float width_;
        protected float height_;

        /// <summary>
        /// Disabled elements are skipped by the mouse hit tests here and in UIManager, but they
        /// still draw and update.
        /// </summary>
        public bool IsEnable = true;
        private bool isVisible_ = true;
        public virtual bool IsVisible
        {
            get { return isVisible_; }
            set { isVisible_ = value; }
        }

        /// <summary>
        /// Set by AddChild and cleared by RemoveAllChildren; AbsPosition follows it up the tree.
        /// </summary>
        public UIElement Parent;
        /// <summary>
        /// Children are kept in insertion order. They are drawn first to last, so later ones paint
        /// on top, and hit-tested last to first, so the topmost receives the mouse.
        /// </summary>
        protected List<UIElement> childrens_ = new List<UIElement>();

        private string id_;
        public virtual string ID
        {
            get { return id_; }
            set { id_ = value; }
        }

        public Vector2 VisualOffset;

        protected int zOrder_;
        public virtual int ZOrder
        {
            get { return zOrder_; }
            set { zOrder_ = value; }
        }

        protected Color backgroundColor_ = Color.Black;
        public Color BackgroundColor
        {
            get { return backgroundColor_; }
            set { backgroundColor_ = value; }
        }

        /// <summary>
        /// Off by default, so Draw paints no background until DrawBackgroundFlag is set.
        /// </summary>
        protected bool drawBackground_;
        public bool DrawBackgroundFlag
        {
            get { return drawBackground_; }
            set { drawBackground_ = value; }
        }

        //EVENTS
        public MouseEventHandler MouseMove;
        /// <summary>
        /// Each handler is invoked with this element as sender, and only when no enabled child
        /// under the pointer took the event. MouseEnter and MouseLeave fire only through
        /// OnMouseEnter and OnMouseLeave, which this class never calls itself.
        /// </summary>
        public MouseEventHandler MouseUp;
        public MouseEventHandler MouseDown;
        public MouseEventHandler DoubleClick;
        public MouseEventHandler MouseEnter;
        public MouseEventHandler MouseLeave;
        public MouseEventHandler Click;


        /// <summary>
        /// Every element starts 50 by 50 at (0,0), visible and enabled.
        /// </summary>
        public UIElement()
        {
            width_ = 50;
            height_ = 50;
        }

        public virtual void Init()
        {
        }

        public virtual void Terminate()
        {
        }

        /// <summary>
        /// Parent is set before Init, so Init can already read AbsPosition; UITextBox.Init relies
        /// on this to place its cursor. Adding the same element twice lists it twice.
        /// </summary>
        public virtual void AddChild(UIElement element)
        {
            childrens_.Add(element);
            element.Parent = this;
            element.Init();
        }

        /// <summary>
        /// Each child loses its Parent before Terminate runs. Grandchildren stay attached to their
        /// own parents.
        /// </summary>
        public void RemoveAllChildren()
        {
            foreach (UIElement child in childrens_)
            {
                child.Parent = null;
                child.Terminate();
            }
            childrens_.Clear();
        }

        /// <summary>
        /// Edges are inclusive, so an element at (10,10) sized 50 by 50 contains x and y from 10 to
        /// 60. A hidden element contains no point, which also keeps it out of hit tests.
        /// </summary>
        public bool Contains(float x, float y)
        {
            if (!isVisible_)
            {
                return false;
            }

            Vector2 pos = AbsPosition;
            float maxX = pos.X + Width;
            float maxY = pos.Y + Height;
            return x >= pos.X && x <= maxX && y >= pos.Y && y <= maxY;
        }

        /// <summary>
        /// Positions and sizes are truncated to int. Before each visible child draws, the clip is
        /// set to that child's rectangle, and afterwards it is reset with no arguments before the
        /// next sibling.
        /// </summary>
        public virtual void Draw(TimeSpan timeElapsed)
        {
            if (drawBackground_)
            {
                TDCore.ToolKit.Graphics.FillRectangle(backgroundColor_, (int)AbsPosition.X, (int)AbsPosition.Y, (int)width_, (int)height_);
            }
            foreach (UIElement child in childrens_)
            {
                if (child.IsVisible)
                {
                    TDCore.ToolKit.Graphics.SetClipper((int)child.AbsPosition.X, (int)child.AbsPosition.Y, (int)child.Width, (int)child.Height);
                    child.Draw(timeElapsed);
                    TDCore.ToolKit.Graphics.SetClipper();
                }
            }
        }

        /// <summary>
        /// Recurses into every child, whether visible or not.
        /// </summary>
        public virtual void Update(TimeSpan timeElapsed)
        {
            foreach (UIElement child in childrens_)
            {
                child.Update(timeElapsed);
            }
        }

        /// <summary>
        /// Routes the event to the topmost enabled child under the pointer and stops there. This
        /// element's MouseMove handler runs only if no child took the event. Example: if children A
        /// then B both cover the pointer, only B receives the call.
        /// </summary>
        public virtual void OnMouseMove(MouseEventArgs e)
        {
            bool propagate = false;
            for (int i = childrens_.Count - 1; i >= 0; --i)
            {
                if (childrens_[i].IsEnable &&
                    childrens_[i].Contains(e.X, e.Y))
                {
                    childrens_[i].OnMouseMove(e);
                    propagate = true;
                    break;
                }
            }

            if (!propagate && MouseMove != null)
            {
                MouseMove(this, e);
            }
        }

        public virtual void OnMouseUp(MouseEventArgs e)
        {
            bool propagate = false;
            for (int i = childrens_.Count - 1; i >= 0; --i)
            {
                if (childrens_[i].IsEnable &&
                    childrens_[i].Contains(e.X, e.Y))
                {
                    childrens_[i].OnMouseUp(e);
                    propagate = true;
                    break;
                }
            }

            if (!propagate && MouseUp != null)
            {
                MouseUp(this, e);
            }
        }

        public virtual void OnMouseDown(MouseEventArgs e)
        {
            bool propagate = false;
            for (int i = childrens_.Count - 1; i >= 0; --i)
            {
                if (childrens_[i].IsEnable &&
                    childrens_[i].Contains(e.X, e.Y))
                {
                    childrens_[i].OnMouseDown(e);
                    propagate = true;
                    break;
                }
            }

            if (!propagate && MouseDown != null)
            {
                MouseDown(this, e);
            }
        }

        /// <summary>
        /// UIManager calls this only when the press and the release hit the same top-level element,
        /// before OnMouseUp. The call then descends to the topmost child under the pointer.
        /// </summary>
        public virtual void OnClick(MouseEventArgs e)
        {
            bool propagate = false;
            for (int i = childrens_.Count - 1; i >= 0; --i)
            {
                if (childrens_[i].IsEnable &&
                    childrens_[i].Contains(e.X, e.Y))
                {
                    childrens_[i].OnClick(e);
                    propagate = true;
                    break;
                }
            }

            if (!propagate && Click != null)
            {
                Click(this, e);
            }
        }

        /// <summary>
        /// UIManager calls this right after OnClick when the previous click on the same top-level
        /// element came less than 500 ms earlier.
        /// </summary>
        public virtual void OnDoubleClick(MouseEventArgs e)
        {
            bool propagate = false;
            for (int i = childrens_.Count - 1; i >= 0; --i)
            {
                if (childrens_[i].IsEnable &&
                    childrens_[i].Contains(e.X, e.Y))
                {
                    childrens_[i].OnDoubleClick(e);
                    propagate = true;
                    break;
                }
            }

            if (!propagate && DoubleClick != null)
            {
                DoubleClick(this, e);
            }
        }

        /// <summary>
        /// Unlike the routed handlers, this does not reach children; UIManager calls it on
        /// top-level elements as focus changes.
        /// </summary>
        public virtual void OnMouseEnter(MouseEventArgs e)
        {
            if (MouseEnter != null)
            {
                MouseEnter(this, e);
            }
        }

        public virtual void OnMouseLeave(MouseEventArgs e)
        {
            if (MouseLeave != null)
            {
                MouseLeave(this, e);
            }
        }

        /// <summary>
        /// Empty here. UIManager calls it on the focused top-level element, and UITextBox overrides
        /// it to edit its text.
        /// </summary>
        public virtual void OnKeyPress(KeyPressEventArgs e)
        {
            
        }
    }
}
