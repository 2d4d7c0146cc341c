using System.Windows.Forms;

namespace alleto
{
    /// <summary>
    /// 证书选择窗口
    /// </summary>
    public class CertListSelectForm : Form
    {
    }
}
