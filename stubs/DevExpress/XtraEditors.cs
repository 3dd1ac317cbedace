// Stand-in for the DevExpress.XtraEditors controls, a commercial library that no registry here
// serves. Each class is a thin subclass of the Windows Forms control that does the same work,
// with only the members that the Valneza dialogs use.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors {
    public class XtraForm : Form {
    }

    public class SimpleButton : Button {
    }

    /// <summary>
    /// Sizes itself to its text; Appearance.Font and ForeColor apply once their Use option is set.
    /// </summary>
    public class LabelControl : Label {
        private readonly AppearanceObject _appearance;

        public LabelControl() {
            AutoSize = true;
            _appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance {
            get { return _appearance; }
        }
    }

    public class AppearanceObject {
        private readonly Control _owner;
        private readonly AppearanceOptions _options;
        private Font _font;
        private Color _foreColor;

        public AppearanceObject(Control owner) {
            _owner = owner;
            _options = new AppearanceOptions(this);
        }

        public AppearanceOptions Options {
            get { return _options; }
        }

        public Font Font {
            get { return _font; }
            set { _font = value; Apply(); }
        }

        public Color ForeColor {
            get { return _foreColor; }
            set { _foreColor = value; Apply(); }
        }

        internal void Apply() {
            if (_options.UseFont && _font != null) {
                _owner.Font = _font;
            }
            if (_options.UseForeColor && !_foreColor.IsEmpty) {
                _owner.ForeColor = _foreColor;
            }
        }
    }

    public class AppearanceOptions {
        private readonly AppearanceObject _appearance;
        private bool _useFont;
        private bool _useForeColor;

        public AppearanceOptions(AppearanceObject appearance) {
            _appearance = appearance;
        }

        public bool UseFont {
            get { return _useFont; }
            set { _useFont = value; _appearance.Apply(); }
        }

        public bool UseForeColor {
            get { return _useForeColor; }
            set { _useForeColor = value; _appearance.Apply(); }
        }
    }

    /// <summary>
    /// The editor settings that the designer brackets with BeginInit and EndInit.
    /// </summary>
    public class EditProperties : ISupportInitialize {
        public void BeginInit() {
        }

        public void EndInit() {
        }
    }

    public class CheckEditProperties : EditProperties {
        private readonly CheckBox _owner;

        public CheckEditProperties(CheckBox owner) {
            _owner = owner;
        }

        public string Caption {
            get { return _owner.Text; }
            set { _owner.Text = value; }
        }
    }

    public class CheckEdit : CheckBox {
        private readonly CheckEditProperties _properties;

        public CheckEdit() {
            _properties = new CheckEditProperties(this);
        }

        public CheckEditProperties Properties {
            get { return _properties; }
        }
    }

    public class MemoEdit : TextBox {
        private readonly EditProperties _properties = new EditProperties();

        public MemoEdit() {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
        }

        public EditProperties Properties {
            get { return _properties; }
        }
    }
}
