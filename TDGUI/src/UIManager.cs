/*
 * Keeps a flat list of top-level UIElements and is the entry point for drawing, updating and
 * input. Mouse events go to the last-added enabled element under the pointer, which routes them on
 * to its own children. One focused element receives key presses and the enter and leave
 * notifications; hovering, pressing or tabbing moves that focus. A click is built from a press and
 * a release on the same element, and a second click on it within 500 ms also raises a double
 * click. Elements added with the tab flag form an ordered cycle walked by NextTab and PreviousTab.
 */
using System;
using System.Collections.Generic;
using TDCore;

namespace TDGUI
{
    public class UIManager
    {
        /// <summary>
        /// When false, Draw and Update do nothing, but mouse and key input are still dispatched.
        /// </summary>
        public bool IsVisible = true;
        protected List<UIElement> elements_ = new List<UIElement>();
        /// <summary>
        /// A subset of elements_ in tab order; RemoveElement and RemoveAllElements update it too.
        /// </summary>
        protected List<UIElement> tab_ = new List<UIElement>();

        /// <summary>
        /// Set by the first AddElement and then moved by HandleMouseEnter. It becomes null when the
        /// pointer moves off every element.
        /// </summary>
        protected UIElement focusedElement_;
        /// <summary>
        /// The element under the last press, or null if that press hit nothing. OnMouseUp builds a
        /// click only when the release lands on this same element.
        /// </summary>
        protected UIElement mousedDownElement_;

        /// <summary>
        /// Environment.TickCount, in milliseconds, of the last click; OnMouseUp compares the gap
        /// against 500.
        /// </summary>
        protected int lastClickTime_;
        protected UIElement lastClickElement_;
        protected int lastClickX_;
        protected int lastClickY_;


        /// <summary>
        /// Starts at 0, so the first NextTab selects index 1 and the first PreviousTab selects the
        /// last entry.
        /// </summary>
        protected int tabIdx;

        public UIManager()
        {
        }
        
        //surcharge qui permet d'ajouter un élément au tab
        public void AddElement(UIElement element, bool tab)
        {
            // The element goes into elements_ first, so Init has run and focus may already be set
            // before it joins the tab cycle.
            this.AddElement(element);
			if (tab)
			{
				tab_.Add(element);
			}
        }
        //va sur l'élément suivant de tab
        public void NextTab()
        {
            if (tab_.Count == 0)
            {
                return;
            }
            // Wraps to the start: with three entries, index 2 advances to 3 and is reset to 0.
            // Focus moves through HandleMouseEnter with no button and zero values, so leave and
            // enter fire as for hovering.
            tabIdx++;
            if (tabIdx >= tab_.Count)
            {
                tabIdx = 0;
            }
            HandleMouseEnter(tab_[tabIdx], new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0, 0, 0));
        }
        //retourne à l'élément précédent de tab
        public void PreviousTab()
        {
            if (tab_.Count == 0)
            {
                return;
            }
            // The upper bound check also catches an index left out of range after entries were
            // removed. Both cases jump to the last entry.
            tabIdx--;
            if (tabIdx < 0 || tabIdx >= tab_.Count)
            {
                tabIdx = tab_.Count-1;
            }
            HandleMouseEnter(tab_[tabIdx], new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0, 0, 0));
        }
        
        /// <summary>
        /// Elements draw in insertion order, each clipped to its rectangle, so later ones appear on
        /// top, matching the reverse order of the hit tests.
        /// </summary>
        public virtual void Draw(TimeSpan timeElapsed)
        {
            if (IsVisible)
            {
                foreach (UIElement element in elements_)
                {
                    if (element.IsVisible)
                    {
                        TDCore.ToolKit.Graphics.SetClipper((int)element.AbsPosition.X, (int)element.AbsPosition.Y, (int)element.Width, (int)element.Height);
                        element.Draw(timeElapsed);
                        TDCore.ToolKit.Graphics.SetClipper();
                    }
                }
            }
        }

        /// <summary>
        /// Invisible elements are not updated here, whereas UIElement.Update recurses into hidden
        /// children as well.
        /// </summary>
        public virtual void Update(TimeSpan timeElapsed)
        {
            if (IsVisible)
            {
                foreach (UIElement element in elements_)
                {
                    if (element.IsVisible)
                    {
                        element.Update(timeElapsed);
                    }
                }
            }
        }

        /// <summary>
        /// The first element added takes focus, so key presses reach it before the mouse has moved.
        /// </summary>
        public void AddElement(UIElement element)
        {
            elements_.Add(element);
            element.Init();
            if (focusedElement_ == null)
            {
                focusedElement_ = element;
            }
        }

        /// <summary>
        /// Removal is by reference, and only the first occurrence is removed from each list.
        /// </summary>
        public void RemoveElement(UIElement element)
        {
            elements_.Remove(element);
            element.Terminate();
			tab_.Remove(element);
        }

        /// <summary>
        /// Each element loses its Parent before Terminate, as in UIElement.RemoveAllChildren, and
        /// the tab cycle is emptied too.
        /// </summary>
        public void RemoveAllElements()
        {
            foreach (UIElement element in elements_)
            {
                element.Parent = null;
                element.Terminate();
            }
            elements_.Clear();
            tab_.Clear();
        }

        /// <summary>
        /// Does nothing when the element already has focus, so repeated moves over one element
        /// raise no events. Otherwise the old element gets OnMouseLeave before the new one gets
        /// OnMouseEnter, and passing null just drops focus.
        /// </summary>
        private void HandleMouseEnter(UIElement element, MouseEventArgs e)
        {
            if (element != focusedElement_)
            {
                if (focusedElement_ != null)
                {
                    focusedElement_.OnMouseLeave(e);
                }
                focusedElement_ = element;
                if (focusedElement_ != null)
                {
                    focusedElement_.OnMouseEnter(e);
                }
            }
        }

        /// <summary>
        /// HandleMouseEnter runs on every move, with null when nothing enabled is under the
        /// pointer. Moving onto empty space therefore drops focus, including focus set by tabbing.
        /// Returns whether an element was hit.
        /// </summary>
        public bool OnMouseMove(MouseEventArgs e)
        {
            UIElement elemEntered = null;
            bool hit = false;
            for (int i = elements_.Count - 1; i >= 0; --i)
            {
                if (elements_[i].IsEnable &&
                    elements_[i].Contains(e.X, e.Y))
                {
                    elemEntered = elements_[i];
                    elements_[i].OnMouseMove(e);
                    hit = true;
                    break;
                }
            }

            HandleMouseEnter(elemEntered, e);
            return hit;
        }

        public bool OnMouseUp(MouseEventArgs e)
        {
            bool hit = false;
            UIElement elemReleased = null;
            for (int i = elements_.Count - 1; i >= 0; --i)
            {
                if (elements_[i].IsEnable &&
                    elements_[i].Contains(e.X, e.Y))
                {
                    elemReleased = elements_[i];
                    // A release over a different element still gets OnMouseUp, but no click.
                    if (mousedDownElement_ == elemReleased)
                    {
                        int clickTime = Environment.TickCount;
                        // Example: clicks at ticks 1000 and 1400 on one element are 400 apart,
                        // under 500, so the second raises OnClick then OnDoubleClick. A third at
                        // 1800 is again 400 after the second and raises another double click,
                        // because the time and element are stored after every click.
                        int dblClikTime = clickTime - lastClickTime_;
                        if (lastClickElement_ == elemReleased &&
                            dblClikTime < 500) //Handle double click
                        {
                            elemReleased.OnClick(e);
                            elemReleased.OnDoubleClick(e);
                        }
                        else
                        {
                            elemReleased.OnClick(e);
                        }
                        lastClickTime_ = clickTime;
                        lastClickElement_ = elemReleased;
                    }

                    // Runs after the click handlers, so OnClick is seen before OnMouseUp.
                    elemReleased.OnMouseUp(e);
                    hit = true;
                    break;
                }
            }
            return hit;
        }

        /// <summary>
        /// Only reports whether an enabled element lies under the point; double clicks are
        /// dispatched from OnMouseUp.
        /// </summary>
        public bool OnMouseDoubleClick(MouseEventArgs e)
        {
            bool hit = false;
            for (int i = elements_.Count - 1; i >= 0; --i)
            {
                if (elements_[i].IsEnable &&
                    elements_[i].Contains(e.X, e.Y))
                {
                    hit = true;
                    break;
                }
            }
            return hit;
        }

        public bool OnMouseDown(MouseEventArgs e)
        {
            // Cleared first, so a press on empty space cancels any pending click.
            mousedDownElement_ = null;
            bool hit = false;

            lastClickX_ = e.X;
            lastClickY_ = e.Y;

            for (int i = elements_.Count - 1; i >= 0; --i)
            {
                if (elements_[i].IsEnable &&
                    elements_[i].Contains(e.X, e.Y))
                {
                    mousedDownElement_ = elements_[i];
                    mousedDownElement_.OnMouseDown(e);

                    // Pressing an element also gives it focus, raising leave and enter when the
                    // focus changes.
                    HandleMouseEnter(mousedDownElement_, e);
                    hit = true;
                    break;
                }
            }
            return hit;
        }

        /// <summary>
        /// Key presses go only to the focused top-level element; nothing happens while focus is
        /// null.
        /// </summary>
        public virtual void OnKeyPress(KeyPressEventArgs e)
        {
            if (focusedElement_ != null)
            {
                focusedElement_.OnKeyPress(e);
            }
        }
    }
}
