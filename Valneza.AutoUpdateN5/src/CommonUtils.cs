using System;
using System.Windows.Forms;

namespace Valneza.Utils.CommonUtils {
    /// <summary>
    /// Keeps at most one non-modal form open: it is made on first use or after it closed,
    /// otherwise the open one is brought forward.
    /// </summary>
    public class NonModalFormCreator {
        private readonly Func<Form> _creator;
        private Form _form;

        public NonModalFormCreator(Func<Form> creator) {
            _creator = creator;
        }

        public bool IsDialogOpen() {
            return _form != null && !_form.IsDisposed;
        }

        public void ShowDialog() {
            if (IsDialogOpen()) {
                _form.Activate();
            } else {
                _form = _creator();
                _form.Show();
            }
        }
    }

    public static class CommonUtils {
        /// <summary>
        /// Opens a link or a file with the program that the system's shell has for it.
        /// </summary>
        public static void ShellExec(string path) {
            System.Diagnostics.Process.Start(path);
        }
    }
}
