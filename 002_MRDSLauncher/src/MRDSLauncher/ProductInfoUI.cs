using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace MRDSLauncher
{
    /// <summary>
    /// Shows the copyright of a package and asks for its serial number and second key.
    /// </summary>
    public partial class ProductInfoUI : Form
    {
        public string _SN = string.Empty;
        public string _SecondKey = string.Empty;
        /// <summary>
        /// Stays empty if the form closes other than through the two buttons, for example from the
        /// title bar.
        /// </summary>
        public string _ButtonRes = string.Empty;

        public ProductInfoUI()
        {
            InitializeComponent();
        }

        public void SetCopyright(string manufacturer, string manufacturerUrl, string copyright)
        {
            labelManufacturer.Text = manufacturer;
            labelManufacturerUrl.Text = manufacturerUrl;
            textBoxCopyright.Text = copyright;
        }

        public void SetEnable(bool isSerialNumberNeeded, bool isSecondKeyNeeded, string serialNumberRequestUrl)
        {
            textBoxSN.Enabled = isSerialNumberNeeded;
            textBoxSecondKey.Enabled = isSecondKeyNeeded;
            labelSerialNumberRequestUrl.Text = serialNumberRequestUrl;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Both boxes are read whether or not SetEnable enabled them.
            _SN = textBoxSN.Text;
            _SecondKey = textBoxSecondKey.Text;
            _ButtonRes = "OK";
            Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _ButtonRes = "Cancel";
            Close();
        }

        private void labelSerialNumberRequestUrl_Click(object sender, EventArgs e)
        {
            // Uses the text SetEnable placed on the label. Any failure is shown in a message box
            // instead of propagating.
            ProcessStartInfo requestStartInfo = new ProcessStartInfo(labelSerialNumberRequestUrl.Text);
            try
            {
                Process newProcess = Process.Start(requestStartInfo);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }
    }
}
