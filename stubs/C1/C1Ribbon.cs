// Stand-in for ComponentOne C1Ribbon (C1.Win.C1Ribbon): ribbon tabs, groups and buttons, and a status bar, on WinForms controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon
{
    /// <summary>
    /// A plain Form in this stub, with none of the ribbon-styled window frame that C1RibbonForm
    /// draws.
    /// </summary>
    public class C1RibbonForm : Form { }

    public class RibbonConfigToolBar { internal string name; public string Name { set { name = value; } } }
    public class RibbonApplicationMenu { internal string name; public string Name { set { name = value; } } }
    public class RibbonQat { internal string name; public string Name { set { name = value; } } }

    // Owner-drawn pane for status-bar labels: image, then text.
    sealed class Pane : Control
    {
        internal Image img;
        internal Pane() { SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true); }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
        protected override void OnPaint(PaintEventArgs e)
        {
            int x = 2;
            if (img != null) { e.Graphics.DrawImage(img, x, (Height - 16) / 2, 16, 16); x += 18; }
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(x, 0, Width - x, Height), ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
        }
    }

    public class RibbonItem
    {
        internal string name; internal Action up; internal readonly Control ctl; internal bool vis = true; internal Image img;
        internal RibbonItem(Control c) { ctl = c; }
        public string Name { set { name = value; ctl.Name = value; } }
        public bool Enabled { set { ctl.Enabled = value; } }
        internal void Up() { up?.Invoke(); }
        internal virtual int W() { return TextRenderer.MeasureText(ctl.Text, ctl.Font).Width + (img != null ? 20 : 0) + 12; }
    }

    public class RibbonButton : RibbonItem
    {
        public RibbonButton() : base(new Button { TextImageRelation = TextImageRelation.ImageBeforeText, ImageAlign = ContentAlignment.MiddleLeft })
        {
            ctl.Click += (s, e) => Click?.Invoke(this, e);
        }
        public string Text { set { ctl.Text = value; Up(); } }
        public Image SmallImage { set { img = value; ((Button)ctl).Image = value; Up(); } }
        public event EventHandler Click;
    }

    public class RibbonLabel : RibbonItem
    {
        public RibbonLabel() : base(new Pane()) { }
        public string Text { set { ctl.Text = value; Up(); } }
        public Image SmallImage { set { img = ((Pane)ctl).img = value; ctl.Invalidate(); Up(); } }
        // A transparent colour means the default text colour.
        public Color ForeColorOuter { set { ctl.ForeColor = value.A == 0 ? SystemColors.ControlText : value; } }
        internal override int W() { return Math.Max(img != null ? 20 : 0, base.W() - 8); }
    }

    public class RibbonProgressBar : RibbonItem
    {
        public RibbonProgressBar() : base(new ProgressBar()) { }
        public bool Visible { set { vis = value; ctl.Visible = value; Up(); } }
        internal override int W() { return 100; }
    }

    public class RibbonItemCollection
    {
        internal readonly List<RibbonItem> L = new List<RibbonItem>(); readonly Action up;
        internal RibbonItemCollection(Action up) { this.up = up; }
        public void Add(RibbonItem item) { item.up = up; L.Add(item); up(); }
        public RibbonItem this[string name] { get { return L.Find(i => i.name == name); } }
    }

    public class RibbonGroup
    {
        internal string name; internal Action up; internal bool vis = true; internal readonly GroupBox box = new GroupBox();
        readonly RibbonItemCollection items;
        public RibbonGroup() { items = new RibbonItemCollection(Up); }
        public string Name { set { name = value; box.Name = value; } }
        public string Text { set { box.Text = value; Up(); } }
        public bool Visible { set { vis = value; Up(); } }
        public RibbonItemCollection Items { get { return items; } }
        void Up() { up?.Invoke(); }
    }

    public class RibbonGroupCollection
    {
        internal readonly List<RibbonGroup> L = new List<RibbonGroup>(); readonly Action up;
        internal RibbonGroupCollection(Action up) { this.up = up; }
        public void Add(RibbonGroup group) { group.up = up; L.Add(group); up(); }
        public RibbonGroup this[string name] { get { return L.Find(g => g.name == name); } }
    }

    public class RibbonTab
    {
        internal string name, text = ""; internal bool vis = true, en = true; internal C1Ribbon rb; internal Rectangle hit;
        readonly RibbonGroupCollection groups;
        public RibbonTab() { groups = new RibbonGroupCollection(Up); }
        public string Name { set { name = value; } }
        public string Text { set { text = value ?? ""; Up(); } }
        public bool Visible { set { vis = value; Up(); } }
        public bool Enabled { set { en = value; Up(); } }
        public bool Selected { set { rb?.Select(this, value); } }
        public RibbonGroupCollection Groups { get { return groups; } }
        void Up() { rb?.Lay(); }
    }

    public class RibbonTabCollection
    {
        internal readonly List<RibbonTab> L = new List<RibbonTab>(); readonly C1Ribbon rb;
        internal RibbonTabCollection(C1Ribbon rb) { this.rb = rb; }
        public void Add(RibbonTab tab) { tab.rb = rb; L.Add(tab); if (rb.sel == null) rb.sel = tab; rb.Lay(); }
        public RibbonTab this[string name] { get { return L.Find(t => t.name == name); } }
    }

    // Tab strip drawn on top; the shown tab's groups are GroupBoxes holding real Buttons.
    public class C1Ribbon : Control, ISupportInitialize
    {
        const int TH = 24, H = 100;
        readonly RibbonTabCollection tabs; internal RibbonTab sel; int init;

        public C1Ribbon()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            tabs = new RibbonTabCollection(this); Dock = DockStyle.Top; Height = H;
        }

        void ISupportInitialize.BeginInit() { init++; }
        void ISupportInitialize.EndInit() { if (init > 0) init--; Lay(); }
        public RibbonTabCollection Tabs { get { return tabs; } }
        /// <summary>
        /// This stub accepts the application menu, configuration toolbar and quick access toolbar
        /// holders and drops them, so none of them ever appears, whereas C1Ribbon shows them on the
        /// ribbon.
        /// </summary>
        public RibbonApplicationMenu ApplicationMenuHolder { set { } }
        public RibbonConfigToolBar ConfigToolBarHolder { set { } }
        public RibbonQat QatHolder { set { } }

        RibbonTab Shown() { return sel != null && sel.vis ? sel : tabs.L.Find(t => t.vis); }

        internal void Select(RibbonTab t, bool on)
        {
            if (on) sel = t; else if (sel == t) sel = tabs.L.Find(x => x != t && x.vis);
            Lay();
        }

        internal void Lay()
        {
            if (init > 0) return;
            int x = 4;
            foreach (RibbonTab t in tabs.L)
            {
                t.hit = Rectangle.Empty; if (!t.vis) continue;
                int w = TextRenderer.MeasureText(t.text, Font).Width + 16; t.hit = new Rectangle(x, 2, w, TH - 2); x += w + 2;
            }
            SuspendLayout(); x = 4;
            var shown = new List<Control>(); RibbonTab s = Shown();
            if (s != null)
                foreach (RibbonGroup g in s.Groups.L)
                {
                    if (!g.vis) continue;
                    g.box.SuspendLayout();
                    int bx = 6, by = 16, cw = 0, k = 0;
                    foreach (RibbonItem it in g.Items.L)
                    {
                        if (it.ctl.Parent != g.box) g.box.Controls.Add(it.ctl);
                        it.ctl.Visible = it.vis; if (!it.vis) continue;
                        if (k == 2) { bx += cw + 4; by = 16; cw = 0; k = 0; }
                        int w = it.W(); it.ctl.Bounds = new Rectangle(bx, by, w, 25);
                        by += 27; cw = Math.Max(cw, w); k++;
                    }
                    int gw = Math.Max(bx + cw + 6, TextRenderer.MeasureText(g.box.Text, Font).Width + 16);
                    g.box.Bounds = new Rectangle(x, TH + 1, gw, Height - TH - 4); g.box.Enabled = s.en;
                    g.box.ResumeLayout();
                    if (g.box.Parent != this) Controls.Add(g.box);
                    shown.Add(g.box); x += gw + 4;
                }
            for (int i = Controls.Count - 1; i >= 0; i--) if (!shown.Contains(Controls[i])) Controls.RemoveAt(i);
            ResumeLayout(); Invalidate();
        }

        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); Lay(); }

        // The ribbon lays out its groups itself, at a height that holds two rows of buttons: the form's
        // font scaling leaves that height and the groups alone, so every button shows whole.
        protected override bool ScaleChildren { get { return false; } }
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            base.SetBoundsCore(x, y, width, H, specified);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; RibbonTab s = Shown();
            g.Clear(SystemColors.Control);
            g.DrawLine(SystemPens.ControlDark, 0, TH, Width, TH);
            g.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
            foreach (RibbonTab t in tabs.L)
            {
                if (t.hit.IsEmpty) continue;
                if (t == s) { g.FillRectangle(SystemBrushes.ControlLightLight, t.hit); g.DrawRectangle(SystemPens.ControlDark, t.hit); }
                TextRenderer.DrawText(g, t.text, Font, t.hit, t.en ? SystemColors.ControlText : SystemColors.GrayText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            foreach (RibbonTab t in tabs.L) if (t.vis && t.en && t.hit.Contains(e.Location)) { Select(t, true); break; }
            base.OnMouseDown(e);
        }
    }

    // Left-pane items laid out from the left; the right pane shows the bar's Text.
    public class C1StatusBar : Control, ISupportInitialize
    {
        readonly RibbonItemCollection left; int rw = 100, init;

        public C1StatusBar()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.ResizeRedraw, true);
            left = new RibbonItemCollection(Lay); Dock = DockStyle.Bottom; Height = 23;
        }

        void ISupportInitialize.BeginInit() { init++; }
        void ISupportInitialize.EndInit() { if (init > 0) init--; Lay(); }
        public RibbonItemCollection LeftPaneItems { get { return left; } }
        public int RightPaneWidth { set { rw = Math.Max(0, value); Lay(); } }

        void Lay()
        {
            if (init > 0) return;
            int x = 2, max = Width - rw - 2;
            foreach (RibbonItem it in left.L)
            {
                if (it.ctl.Parent != this) Controls.Add(it.ctl);
                it.ctl.Visible = it.vis;
                if (!it.vis) continue;
                int w = it.W(); it.ctl.Bounds = new Rectangle(x, 2, Math.Max(0, Math.Min(w, max - x)), Height - 4); x += w + 4;
            }
            Invalidate();
        }

        protected override void OnResize(EventArgs e) { base.OnResize(e); Lay(); }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics; g.Clear(SystemColors.Control);
            g.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
            var r = new Rectangle(Width - rw, 1, rw, Height - 1);
            g.DrawLine(SystemPens.ControlDark, r.X, 3, r.X, Height - 3);
            TextRenderer.DrawText(g, Text, Font, r, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.SingleLine);
        }
    }
}
