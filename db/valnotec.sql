-- VALNOTEC job database (catalog PELICAN11): the tables and columns TelreZo uses. T-SQL, run by the SQL Server stand-in on a new database.
CREATE TABLE tblMailAddr (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldlngCompanyID INT NOT NULL DEFAULT 0,
  fldintContactPerson INT NOT NULL DEFAULT 0,
  fldintCompany INT NOT NULL DEFAULT 0,
  fldintIndividual INT NOT NULL DEFAULT 0,
  fldintReferral INT NOT NULL DEFAULT 0,
  fldtxtReferralContact VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtUserContactType VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtUserContactCode VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtBranch VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtCompanyName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtTradingName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtLicenceNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtABN VARCHAR(30) NOT NULL DEFAULT '',
  fldtxtACN VARCHAR(30) NOT NULL DEFAULT '',
  fldtxtLotNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtPOBox VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtUnitNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtStreetNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtStreetName VARCHAR(50) NOT NULL DEFAULT '',
  fldlngSuburb INT NOT NULL DEFAULT 0,
  fldtxtAddressLine2 VARCHAR(400) NOT NULL DEFAULT '',
  fldtxtCustomerName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtPropertyName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtNameDescription VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtSpouseWork VARCHAR(30) NOT NULL DEFAULT '',
  fldtxtSpouseMobile VARCHAR(30) NOT NULL DEFAULT '',
  fldtxtPhone VARCHAR(30) NOT NULL DEFAULT '',
  fldtxtHomePhone VARCHAR(30) NOT NULL DEFAULT '',
  fldtxtWorkPhone VARCHAR(30) NOT NULL DEFAULT '',
  fldtxtOtherName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtTitle VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtMobilePhone VARCHAR(30) NOT NULL DEFAULT '',
  fldtxtFax VARCHAR(30) NOT NULL DEFAULT '',
  fldtxtFax2 VARCHAR(30) NOT NULL DEFAULT '',
  fldtxtEmail VARCHAR(100) NOT NULL DEFAULT '',
  fldtxtEmail2 VARCHAR(100) NOT NULL DEFAULT '',
  fldtxtURL VARCHAR(400) NOT NULL DEFAULT '',
  fldtxtURL2 VARCHAR(400) NOT NULL DEFAULT '',
  fldtxtSMS VARCHAR(50) NOT NULL DEFAULT '',
  fldintInvoiceFirstName INT NOT NULL DEFAULT 0,
  fldintMasterCustomer INT NOT NULL DEFAULT 0,
  fldintBuilder INT NOT NULL DEFAULT 0,
  fldintConveyance INT NOT NULL DEFAULT 0,
  fldintRealEstate INT NOT NULL DEFAULT 0,
  fldintTenant INT NOT NULL DEFAULT 0,
  fldintMiscContact INT NOT NULL DEFAULT 0,
  fldintPropertyOwner INT NOT NULL DEFAULT 0,
  fldintStatementRequired INT NOT NULL DEFAULT 0,
  fldintStatementPeriod INT NOT NULL DEFAULT 0,
  fldcurrAmountOwing MONEY NOT NULL DEFAULT 0,
  flddateMostRecentTransactionDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldintNoMoreActions INT NOT NULL DEFAULT 0,
  fldcurrCreditAmount MONEY NOT NULL DEFAULT 0,
  fldcurrLastStatementClosingBalance MONEY NOT NULL DEFAULT 0,
  flddateLastStatementDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldmemComments TEXT NOT NULL DEFAULT '',
  fldintBlueLaw INT NOT NULL DEFAULT 0,
  fldcurrCreditLimit MONEY NOT NULL DEFAULT 0,
  fldintDeclinesEmail INT NOT NULL DEFAULT 0,
  fldintDeclinesPhone INT NOT NULL DEFAULT 0,
  flddateRecordCreatedDate DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateRecordChanged DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateRecordExported DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateRecordImported DATETIME NOT NULL DEFAULT '01/01/1980',
  fldtxtRecordSource VARCHAR(50) NOT NULL DEFAULT '',
  flddateRecordArchivedDate DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateRecordDeletedDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldlngCreatedBy INT NOT NULL DEFAULT 0,
  fldlngModifiedBy INT NOT NULL DEFAULT 0,
  fldlngArchivedBy INT NOT NULL DEFAULT 0,
  fldlngDeletedBy INT NOT NULL DEFAULT 0,
  fldintArchived INT NOT NULL DEFAULT 0,
  fldlngImportID INT NOT NULL DEFAULT 0,
  fldtxtExportedBy VARCHAR(400) NOT NULL DEFAULT '',
  fldtxtImportedBy VARCHAR(400) NOT NULL DEFAULT '',
  fldintDeleted INT NOT NULL DEFAULT 0,
  fldintFranchisee INT NOT NULL DEFAULT 0,
  fldintFranchisor INT NOT NULL DEFAULT 0,
  fldtxtFranchiseeName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtFranchisorName VARCHAR(50) NOT NULL DEFAULT '',
  fldintCreditHold INT NOT NULL DEFAULT 0,
  fldlngEPAFlags INT NOT NULL DEFAULT 0,
  fldlngMYOBCustomerTableID INT NOT NULL DEFAULT 0,
  fldtxtInvoiceName VARCHAR(50) NOT NULL DEFAULT '',
  flddateMYOBSentToDate DATETIME NOT NULL DEFAULT '01/01/1980'
)
GO
CREATE TABLE tblActionLog (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldlngCustomerID INT NOT NULL DEFAULT 0,
  fldlngJobID INT NOT NULL DEFAULT 0,
  fldlngContactID INT NOT NULL DEFAULT 0,
  fldtxtPropAction VARCHAR(400) NOT NULL DEFAULT '',
  flddatePropActionDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldtxtJobAction VARCHAR(400) NOT NULL DEFAULT '',
  flddateJobActionDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldintCompleted INT NOT NULL DEFAULT 0,
  fldlngCompletedBy INT NOT NULL DEFAULT 0,
  fldintSystemAction INT NOT NULL DEFAULT 0,
  flddateCompletedDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldlngRecordEmployeeID INT NOT NULL DEFAULT 0,
  flddateRecordCreatedDate DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateRecordChanged DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateRecordExported DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateRecordImported DATETIME NOT NULL DEFAULT '01/01/1980',
  fldtxtRecordSource VARCHAR(50) NOT NULL DEFAULT '',
  flddateRecordArchivedDate DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateRecordDeletedDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldlngCreatedBy INT NOT NULL DEFAULT 0,
  fldlngModifiedBy INT NOT NULL DEFAULT 0,
  fldlngArchivedBy INT NOT NULL DEFAULT 0,
  fldlngDeletedBy INT NOT NULL DEFAULT 0,
  fldintArchived INT NOT NULL DEFAULT 0,
  fldlngImportID INT NOT NULL DEFAULT 0,
  fldtxtExportedBy VARCHAR(400) NOT NULL DEFAULT '',
  fldtxtImportedBy VARCHAR(400) NOT NULL DEFAULT '',
  fldintDeleted INT NOT NULL DEFAULT 0,
  fldtxtInternalDescription VARCHAR(400) NOT NULL DEFAULT ''
)
GO
CREATE TABLE tblSuburbs (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldtxtSuburb VARCHAR(50) NOT NULL DEFAULT '',
  fldintPostCode INT NOT NULL DEFAULT 0,
  fldtxtState VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtCountry VARCHAR(50) NOT NULL DEFAULT ''
)
GO
CREATE TABLE tblCustomer (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldtxtTitle VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtOtherName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtCustomerName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtAliasName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtLotNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtUnitNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtStreetNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtStreetName VARCHAR(50) NOT NULL DEFAULT '',
  fldlngSuburb INT NOT NULL DEFAULT 0,
  fldlngInvoiceToID INT NOT NULL DEFAULT 0,
  fldlngMailAddruID INT NOT NULL DEFAULT 0,
  fldlngCustCatuID INT NOT NULL DEFAULT 0,
  fldlngMYOBSalesTableID INT NOT NULL DEFAULT 0,
  flddateLastStatementDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldintDeleted INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE tblJOB (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldtxtJobNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldlngCustuID INT NOT NULL DEFAULT 0,
  fldlngEmpuID INT NOT NULL DEFAULT 0,
  fldlngInvoiceTo INT NOT NULL DEFAULT 0,
  fldlngContactID INT NOT NULL DEFAULT 0,
  fldlngMasterJobID INT NOT NULL DEFAULT 0,
  flddateJobDate DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateJobEndDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldtimStartTime TIME NOT NULL DEFAULT '00:00',
  fldtimFinishTime TIME NOT NULL DEFAULT '00:00',
  fldtimExpDuration TIME NOT NULL DEFAULT '00:00',
  flddateQuoteDate DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateInvoicedDate DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateCompletedDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldintInvoiced INT NOT NULL DEFAULT 0,
  fldintPaid INT NOT NULL DEFAULT 0,
  fldintCompleted INT NOT NULL DEFAULT 0,
  fldintPaperworkReturned INT NOT NULL DEFAULT 0,
  fldintAutoBooked INT NOT NULL DEFAULT 0,
  fldintQuoteOnly INT NOT NULL DEFAULT 0,
  fldtxtJobStatus VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtReferenceNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtInvoiceNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldcurrQuoteValue MONEY NOT NULL DEFAULT 0,
  fldcurrJobValue MONEY NOT NULL DEFAULT 0,
  fldcurrGSTAmount MONEY NOT NULL DEFAULT 0,
  fldmemComments TEXT NOT NULL DEFAULT '',
  fldlngMYOBSalesTableID INT NOT NULL DEFAULT 0,
  fldlngMYOBDoNotSendTo INT NOT NULL DEFAULT 0,
  flddateMYOBSentToDate DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateRecordCreatedDate DATETIME NOT NULL DEFAULT '01/01/1980',
  fldintDeleted INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE tblJobService (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldlngJobuID INT NOT NULL DEFAULT 0,
  fldlngTreatmentuID INT NOT NULL DEFAULT 0,
  fldtxtUnit VARCHAR(50) NOT NULL DEFAULT '',
  fldcurrPrice MONEY NOT NULL DEFAULT 0,
  flddateWarrantyStart DATETIME NOT NULL DEFAULT '01/01/1980',
  flddateWarrantyEnd DATETIME NOT NULL DEFAULT '01/01/1980',
  fldintDeleted INT NOT NULL DEFAULT 0,
  fldintArchived INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE tblTreatment (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldtxtTreatmentCode VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtDescription VARCHAR(255) NOT NULL DEFAULT '',
  fldintWarrantyLength INT NOT NULL DEFAULT 0,
  fldlngFlags INT NOT NULL DEFAULT 0,
  fldlngMYOBTreatmentTableID INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE tblMYOBTreatment (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldtxtTreatmentCode VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtDescription VARCHAR(255) NOT NULL DEFAULT '',
  fldintWarrantyLength INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE tblEmployee (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldtxtFirstName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtLastName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtEmpType VARCHAR(10) NOT NULL DEFAULT '',
  fldintEmployed INT NOT NULL DEFAULT 0,
  fldtxtCode VARCHAR(10) NOT NULL DEFAULT '',
  fldtxtUserName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtPassword VARCHAR(50) NOT NULL DEFAULT ''
)
GO
CREATE TABLE tblTransactions (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldlngAnyUniqueID INT NOT NULL DEFAULT 0,
  fldlngCustomerUniqueID INT NOT NULL DEFAULT 0,
  fldtxtSourceTableName VARCHAR(50) NOT NULL DEFAULT '',
  fldlngSourceTableID INT NOT NULL DEFAULT 0,
  fldcurrDebit MONEY NOT NULL DEFAULT 0,
  fldcurrCredit MONEY NOT NULL DEFAULT 0,
  fldlngMYOBSalesTableID INT NOT NULL DEFAULT 0,
  fldintDeleted INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE tblPayments (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldlngJobuID INT NOT NULL DEFAULT 0,
  fldcurrPaymentAmount MONEY NOT NULL DEFAULT 0,
  fldintDeleted INT NOT NULL DEFAULT 0,
  fldintArchived INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE tblPhoneList (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldlngSourceRecordID INT NOT NULL DEFAULT 0,
  fldtxtSourceTableName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtPhoneNumber VARCHAR(30) NOT NULL DEFAULT '',
  fldintDeleted INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE tblEnquiry (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldtxtReferenceNum VARCHAR(50) NOT NULL DEFAULT '',
  fldlngMessageFor INT NOT NULL DEFAULT 0,
  fldlngInvoiceTo INT NOT NULL DEFAULT 0,
  fldlngPropertyManager INT NOT NULL DEFAULT 0,
  fldlngJobCat INT NOT NULL DEFAULT 0,
  fldlngMarketCode INT NOT NULL DEFAULT 0,
  fldtxtSalutation VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtCustomerName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtContactName VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtLotNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtUnitNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtStreetNumber VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtStreetName VARCHAR(50) NOT NULL DEFAULT '',
  fldlngSuburb INT NOT NULL DEFAULT 0,
  fldtxtPhone VARCHAR(30) NOT NULL DEFAULT '',
  fldintDeleted INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE tblCompetencies (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldtxtCode VARCHAR(50) NOT NULL DEFAULT '',
  fldtxtDescription VARCHAR(255) NOT NULL DEFAULT '',
  fldlngExpiryType INT NOT NULL DEFAULT 0,
  fldlngExpiryLengthInMonths INT NOT NULL DEFAULT 0,
  fldintDeleted INT NOT NULL DEFAULT 0
)
GO
CREATE TABLE tblEmployeeCompetency (
  fldlngUniqueID INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
  fldlngBranchUniqueID INT NOT NULL DEFAULT 0,
  fldlngEmployeeID INT NOT NULL DEFAULT 0,
  fldlngCompetencyID INT NOT NULL DEFAULT 0,
  fldlngTrainingDate INT NOT NULL DEFAULT 0,
  fldlngRenewalDate INT NOT NULL DEFAULT 0,
  fldlngRenewed INT NOT NULL DEFAULT 0,
  fldcurrTrainingCost MONEY NOT NULL DEFAULT 0,
  fldtxtNotes VARCHAR(400) NOT NULL DEFAULT '',
  fldintDeleted INT NOT NULL DEFAULT 0
)
GO
