using System.Linq;
using C1.Win.C1FlexGrid;
using Xunit;

namespace TelreZo.Tests
{
    // J2-J6: the client lists and the client dialog.
    public class ClientTests
    {
        [Fact]
        public void CompanyListShowsUndeletedCompaniesByName()
        {
            Db.Clear("tblMailAddr");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName, fldtxtTradingName, fldtxtPhone) VALUES (110000001, 1, 'Zeta Pty Ltd', 'Zeta', '9000 0001')");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName) VALUES (110000002, 1, 'Acme Pty Ltd')");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintCompany, fldtxtCompanyName, fldintDeleted) VALUES (110000003, 1, 'Gone Pty Ltd', 1)");
            Db.Exec("INSERT INTO tblMailAddr (fldlngBranchUniqueID, fldintIndividual, fldtxtCustomerName) VALUES (110000004, 1, 'Smith')");
            using (new Ui())
            {
                frmrbnMain f = Main.Open();
                Main.Menu(f, "LISTCLIENTSCOMPANY");
                C1FlexGrid grd = Main.DataGrid(f);
                Assert.Equal(3, grd.Rows.Count);
                Assert.Equal("Company Name", grd[0, 1]);
                Assert.Equal(new object[] { 110000002, "Acme Pty Ltd", 110000001, "Zeta Pty Ltd" }, new[] { grd[1, 0], grd[1, 1], grd[2, 0], grd[2, 1] });
                f.Close();
            }
        }
    }
}
