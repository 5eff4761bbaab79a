/*
 * Modal dialog that shows the current name in a text box and, when confirmed, exposes the trimmed
 * text through NewName, with the dialog result set by the button pressed.
 */
namespace NetworkIPTool
{
    /// <summary>
    /// 重命名对话框
    /// </summary>
    public class RenameDialog : Form
    {
        private TextBox txtName;

        /// <summary>
        /// Stays unset (null) unless the OK button's Click handler runs; cancelling or closing the
        /// window leaves it that way.
        /// </summary>
        public string NewName { get; private set; }

#pragma warning disable CS8618 // 在退出构造函数时，不可为 null 的字段必须包含非 null 值。请考虑声明为可以为 null。
        public RenameDialog(string currentName)
#pragma warning restore CS8618 // 在退出构造函数时，不可为 null 的字段必须包含非 null 值。请考虑声明为可以为 null。
        {
            Text = "重命名适配器";
            Size = new System.Drawing.Size(380, 160);
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            Label lblHint = new() { Text = "新名称:", Location = new System.Drawing.Point(15, 20), AutoSize = true };
            txtName = new TextBox { Text = currentName, Location = new System.Drawing.Point(70, 17), Size = new System.Drawing.Size(270, 25) };

            Button btnOk = new Button { Text = "确定", Location = new System.Drawing.Point(180, 70), Size = new System.Drawing.Size(75, 28), DialogResult = DialogResult.OK };
            // Trims surrounding whitespace, so "  eth0 " becomes "eth0"; an all-space entry yields
            // an empty string rather than null.
            btnOk.Click += (s, e) => { NewName = txtName.Text.Trim(); Close(); };

            Button btnCancel = new Button { Text = "取消", Location = new System.Drawing.Point(265, 70), Size = new System.Drawing.Size(75, 28), DialogResult = DialogResult.Cancel };

            Controls.AddRange(new Control[] { lblHint, txtName, btnOk, btnCancel });
            // Enter clicks btnOk, so NewName gets set as with a mouse click, while Escape maps to
            // Cancel and leaves NewName unset.
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }
    }
}
