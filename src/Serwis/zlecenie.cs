namespace serwis
{
    using System.Windows.Forms;

    /// <summary>
    /// The order form of the workshop program. Its content belongs to the workshop program, which
    /// is not part of this code; samochody only creates it.
    /// </summary>
    public class zlecenie : Form
    {
    }
}
