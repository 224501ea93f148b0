// Office:s verktygsrader och menyer för Pyramid CRM Connect (stand-in, inte Microsofts): rader,
// popupmenyer och knappar med bildtext som användaren klickar på.
using System.Collections.Generic;
using System.Linq;
using Office9;

namespace OfficeHost
{
    class Bars : CommandBars
    {
        readonly List<Bar> bars = new List<Bar>();
        readonly Bar menuBar;

        public Bars()
        {
            menuBar = new Bar(this, "Menu Bar");
        }

        /// <summary>
        /// Count and the indexer cover only bars made by Add; the menu bar stays outside them,
        /// unlike Office, whose CommandBars collection includes the menu bar.
        /// </summary>
        public int Count { get { return bars.Count; } }

        /// <summary>
        /// Only a 1-based int index works; a bar name, which Office also accepts, throws
        /// InvalidCastException.
        /// </summary>
        public CommandBar this[object Index] { get { return bars[(int)Index - 1]; } }

        public CommandBar ActiveMenuBar { get { return menuBar; } }

        public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
        {
            var bar = new Bar(this, (string)Name);
            bars.Add(bar);
            return bar;
        }

        internal void Remove(Bar bar)
        {
            bars.Remove(bar);
        }

        internal void Print()
        {
            foreach (Bar bar in bars.Where(b => b.Visible))
                Host.Print("toolbar " + bar.Name + ": " + string.Join(", ", bar.Items.Select(c => c.Caption)));
            foreach (Popup menu in menuBar.Items.OfType<Popup>())
                Host.Print("menu " + menu.Caption + ": " + string.Join(", ", menu.Items.Select(c => c.Caption)));
            if (bars.Count == 0 && menuBar.Items.Count == 0) Host.Print("no bars");
        }

        internal void Click(string caption)
        {
            Button button = bars.Concat(new[] { menuBar }).SelectMany(b => Buttons(b.Items)).FirstOrDefault(b => b.Caption == caption);
            if (button == null) Host.Print("no button " + caption);
            else button.Press();
        }

        static IEnumerable<Button> Buttons(ControlList controls)
        {
            return controls.OfType<Button>().Concat(controls.OfType<Popup>().SelectMany(p => Buttons(p.Items)));
        }
    }

    class Bar : CommandBar
    {
        readonly Bars owner;

        public Bar(Bars owner, string name)
        {
            this.owner = owner;
            Name = name;
        }

        public readonly ControlList Items = new ControlList();

        public string Name { get; private set; }

        public bool Visible { get; set; }

        public CommandBarControls Controls { get { return Items; } }

        public void Delete()
        {
            owner.Remove(this);
        }
    }

    class ControlList : List<BarControl>, CommandBarControls
    {
        CommandBarControl CommandBarControls.this[object Index] { get { return this[(int)Index - 1]; } }

        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            // Any type other than msoControlPopup gives a button, and Id, Parameter, Before and
            // Temporary are ignored, unlike Office.
            BarControl control = ((MsoControlType)Type == MsoControlType.msoControlPopup) ? (BarControl)new Popup(this) : new Button(this);
            Add(control);
            return control;
        }
    }

    abstract class BarControl : CommandBarControl
    {
        readonly ControlList owner;

        protected BarControl(ControlList owner)
        {
            this.owner = owner;
        }

        public string Caption { get; set; }

        public void Delete(object Temporary)
        {
            owner.Remove(this);
        }
    }

    class Popup : BarControl, CommandBarPopup
    {
        public Popup(ControlList owner) : base(owner)
        {
        }

        public readonly ControlList Items = new ControlList();

        public CommandBarControls Controls { get { return Items; } }
    }

    class Button : BarControl, CommandBarButton
    {
        public Button(ControlList owner) : base(owner)
        {
        }

        public MsoButtonStyle Style { get; set; }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        internal void Press()
        {
            bool cancelDefault = false;
            if (Click != null) Click(this, ref cancelDefault);
        }
    }
}
