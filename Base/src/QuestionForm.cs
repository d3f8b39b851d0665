/*
 * Modal dialog that shows an optional question and a column of full-width buttons built from a
 * Config, and returns the chosen button's number. The static Show builds the form, shows it,
 * refreshes Caller if one is set, and reads _Value. _Value starts at -1, is set from the clicked
 * button's Tag, and Escape resets it to -1. The question text goes into a centered label docked at
 * the top. The buttons sit in a ControlPanel that stacks them vertically, and the button at
 * DefaultButIndex gets focus on load.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Base.Data;
using System.Drawing;
using BarCodeScanner;
using System.Xml.Serialization;
using System.Collections;

namespace Base
{
    /// <summary>
    /// Formulář pro husté dotazy uživateli
    /// </summary>
    [System.ComponentModel.DesignerCategory("Code")]
    public class QuestionForm : FBase
    {
        #region Eventy a delegates        
        
        #endregion

        #region Privátní data
        Panel _Panel;
        ControlPanel _ButtonPanel;
        AdvancedLabel _Label;
        Config _Settings;
        /// <summary>
        /// -1 means no button was chosen; Show returns it after Escape or any close that did not
        /// come through a button.
        /// </summary>
        int _Value=-1;
        private QuestionForm(Config config) : base(true)
        {
            _Settings = config;
            InitializeComponent();
            // Popis becomes the window caption; the question itself is Text.
            Text = config.Popis;
        }

        public override void Init()
        {
            CloseBox = false;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            this.ControlBox = false;
            _Panel = new Panel();
            Controls.Add(_Panel);
            #region Panel
            _Panel.SuspendLayout();
            _Panel.Dock = DockStyle.Fill;
            _Panel.AutoScroll = true;
            _Panel.Controls.Add(_ButtonPanel = new ControlPanel(DockStyle.Top, false));
            _ButtonPanel.SuspendLayout();
            _ButtonPanel.AddControls(_VytvorTlacitka());
            _ButtonPanel.ResumeLayout(false);
            if (!string.IsNullOrEmpty(_Settings.Text))
            {
                _Panel.Controls.Add(_Label = new AdvancedLabel());
                _Label.Font = Others.ApplyFontScale(_Label.Font);
                _Label.WordWrap = true;
                _Label.TextAlignment = LabelTextAlignment.Middle | LabelTextAlignment.Center;
                _Label.Text = "\r\n " + _Settings.Text + "\r\n ";
                _Label.Dock = DockStyle.Top;
            }
            

            _Panel.ResumeLayout();
            #endregion
            ResumeLayout(false);
        }

        List<FastButton> _VytvorTlacitka()
        {
            List<FastButton> list = new List<FastButton>();
            BaseButton btn;

            foreach (ButtonDescription desc in _Settings.Buttons)
            {
                btn = new BaseButton(desc.Text, DockStyle.Top);
                // Tag holds returnValue boxed as an int, which _Tlacitko_Click unboxes after the
                // click and stores before closing.
                btn.Tag = desc.returnValue;
                btn.Click += new EventHandler(_Tlacitko_Click);

                list.Add(btn);
            }

            return list;
        }

        private void _Tlacitko_Click(object sender, EventArgs e)
        {
            _Value = (int)((BaseButton)sender).Tag;
            Close();
        }
        #endregion
        #region Public members

        #region public static metody

        public static int Show(Config config)
        {
            int idx;
            using (QuestionForm frm = new QuestionForm(config))
            {
                // ShowDialog blocks until a button or Escape calls Close. _Value is read before
                // the using block disposes the form.
                frm.ShowDialog();

                if (frm.Caller != null)
                {
                    frm.Caller.Refresh();
                }

                idx = frm._Value;
            }

            return idx;
        }

        public static int Show(IEnumerable<string> buttons, int defaultButton, string message)
        {
            // Example: buttons {"Yes","No"} with defaultButton 1 return 0 or 1, focus "No" first,
            // and the caption comes from Message.GetMessage.
            Config conf = new Config(buttons);

            conf.DefaultButIndex = defaultButton;
            conf.Text = message;
            conf.Popis = Message.GetMessage("Dialog");

            return Show(conf);
           
           
        }
        #endregion // konec public static metody

        #region public override protected metody
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (_ButtonPanel != null && _ButtonPanel.Controls.Count > 0)
            {
                // An index past the last button falls back to the last one; for example, 5 with
                // three buttons focuses index 2. Controls keep the order they were added in, so
                // indexes match Config.Buttons.
                if (_Settings.DefaultButIndex >= _ButtonPanel.Controls.Count) _ButtonPanel.Controls[_ButtonPanel.Controls.Count - 1].Focus();
                else _ButtonPanel.Controls[_Settings.DefaultButIndex].Focus();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                _Value = -1;
                e.Handled = true;
                Close();
            }
            else base.OnKeyDown(e);
        }
        #endregion
        /// <summary>
        ///  Není implemetováno
        /// </summary>
        /// <param name="message"></param>
        public override void OnRetrieveMessage(string message)
        {
        }
        #region public class ButtonDescription

        public class ButtonDescription
        {
            public string Text;
            public int returnValue;
        }
        #endregion
        #region public class MenuButtons

        public class MenuButtons : List<ButtonDescription>
        {
            public void Add(string Text, int returnValue)
            {
                ButtonDescription d = new ButtonDescription();
                d.returnValue = returnValue;
                d.Text = Text;

                Add(d);
            }

            /// <summary>
            /// This get-only indexer hides List's own indexer, so items cannot be replaced through
            /// a MenuButtons reference. They can still be replaced through a List reference.
            /// </summary>
            public new ButtonDescription this[int key]
            {
                get
                {
                    return base[key];
                }
            }
        }
        #endregion
        #region public class Config

        public class Config
        {
            public MenuButtons Buttons;
            public string Text;
            public string Popis;

            int _DefaultButIndex;

            public int DefaultButIndex
            {
                get { return _DefaultButIndex; }
                set { _DefaultButIndex = value; }
            }
            /// <summary>
            /// Each string gets its position as its return value, counting from 0.
            /// </summary>
            public Config(IEnumerable<string> tlacitka) : this()
            {
                int i = 0;

                foreach (string t in tlacitka)
                {
                    Buttons.Add(t, i++);
                    
                }
            }

            public Config()
            {
                Buttons = new MenuButtons();
                Text = string.Empty;
                Popis = string.Empty;
                // Empty Text means no label is created; a default index of 0 focuses the first
                // button.
                _DefaultButIndex = 0;
            }
        }

        #endregion


        #endregion 
    }

}
