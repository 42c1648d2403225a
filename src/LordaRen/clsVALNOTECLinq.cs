/*
 * Inserts a mail-address row with a fixed customer name through a LINQ to SQL data context, then
 * derives its branch ID from its unique ID and saves a second time.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace LordaRen
{
	public class clsVALNOTECLinq : clsLordaRen
	{
		public clsVALNOTECLinq()
			: base()
		{
		}

		public clsVALNOTECLinq(string sSqlConnection)
			: base(sSqlConnection)
		{
		}

		public clsVALNOTECLinq(string sVALNOTEC3ConfigFilename, bool bUseThisConfigFilename) 
			: base(sVALNOTEC3ConfigFilename, bUseThisConfigFilename) 
		{
		}

		public void VALNOTEC3LINQTest()
		{
			using (LINQ_SQLDataContext dc = new LINQ_SQLDataContext(SqlConnection))
			{

				var vwTasks =
						from t in dc.tblMailAddrs
						select t;

				// add a record...

				tblMailAddr newtask = new tblMailAddr ();

				newtask.fldtxtCustomerName = "New job";
				SetDefaults(newtask);

				dc.tblMailAddrs.InsertOnSubmit(newtask);

				try 
				{
					dc.SubmitChanges();
				}
				catch (Exception E)
				{
					// A failed first save is reported and ends the method, so no branch ID is set.
					MessageBox.Show("SaveAction():" + E.Message);
					return;
				}

				// Read after the first save; a unique ID of 42 gives 110000042.
				newtask.fldlngBranchUniqueID = 110000000 + newtask.fldlngUniqueID;
				dc.SubmitChanges();
				Console.WriteLine("record inserted as ID : {0}", newtask.fldlngUniqueID);
			}
		}
	}
}
