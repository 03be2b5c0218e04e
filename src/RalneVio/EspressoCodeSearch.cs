/*
 * Hosts a WPF code-search pane inside a WinForms user control and relays its insert requests to
 * the control's subscribers. Load creates the pane, puts it in the ElementHost and hooks its
 * InsertCode event; each insert then raises BELMEVELNotify with a fixed command name and the text
 * of the event's original source.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using MessageBox = System.Windows.Forms.MessageBox;


namespace RalneVio
{
    public partial class EspressoCodeSearch : UserControl
    {
        /// <summary>
        /// Both strings go by ref, so handlers may rewrite them.
        /// </summary>
        public delegate void BELMEVELEventHandler(ref string Param1, ref string Param2);
        public event BELMEVELEventHandler BELMEVELNotify;

        public EspressoCodeSearch()
        {
            InitializeComponent();
        }
        
        private void EspressoCodeSearch_Load(object sender, EventArgs e)
        {
            try
            {
                var ctrl = new BELMEVELEspressoCodeSearchWizard.CodeSearchPane();                
                ElhMain.Child = ctrl;

                ctrl.InsertCode += new RoutedEventHandler(CodeSearchPane_InsertCode);
            }
            catch (Exception ex)
            {
                // If building the pane fails, the host stays empty and only this warning shows.
                MessageBox.Show(ex.Message, "EspressoCodeSearch_Load", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        
        private void CodeSearchPane_InsertCode(object sender, RoutedEventArgs e)
        {
            try
            {
                string Param1 = "SetBelmevelBlobInfo";
                // The payload is whatever ToString returns for the routed event's original source.
                string Param2 = e.OriginalSource.ToString();
                this.BELMEVELNotify(ref Param1, ref Param2);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "CodeSearchPane_InsertCode", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
