-- Stands in for a MYOB AccountRight company file: the tables clsMYOB reads, and MYOB's import rules
-- (Import_Customer_Cards, Import_Item_Sales) as triggers.
CREATE TABLE Cards(CardRecordID INTEGER PRIMARY KEY, CardTypeID TEXT DEFAULT 'C', CardIdentification TEXT DEFAULT '*None',
  Name TEXT, LastName TEXT, FirstName TEXT, IsIndividual TEXT DEFAULT 'N');
CREATE VIEW Customers AS SELECT CardRecordID, CardIdentification, Name, LastName, FirstName, IsIndividual
  FROM Cards WHERE CardTypeID = 'C';
CREATE TABLE Address(AddressID INTEGER PRIMARY KEY, CardRecordID INTEGER, Location INTEGER DEFAULT 1, Street TEXT,
  StreetLine1 TEXT, StreetLine2 TEXT, StreetLine3 TEXT, StreetLine4 TEXT, City TEXT, State TEXT, Postcode TEXT,
  Country TEXT, Phone1 TEXT, Phone2 TEXT, Phone3 TEXT, Fax TEXT, Email TEXT);
CREATE TABLE Employees(EmployeeID INTEGER PRIMARY KEY, LastName TEXT, FirstName TEXT);
CREATE TABLE Items(ItemID INTEGER PRIMARY KEY, ItemNumber TEXT UNIQUE, ItemName TEXT);
CREATE TABLE Sales(SaleID INTEGER PRIMARY KEY, CardRecordID INTEGER, InvoiceNumber TEXT, CustomerPONumber TEXT,
  InvoiceDate DATE, ShipToAddress TEXT, Memo TEXT, SalesPersonID INTEGER, OutstandingBalance REAL DEFAULT 0,
  TotalPaid REAL DEFAULT 0);
CREATE TABLE ItemSaleLinesAll(ItemSaleLineID INTEGER PRIMARY KEY, SaleID INTEGER, ItemID INTEGER, Quantity REAL,
  TaxExclusiveUnitPrice REAL, TaxInclusiveUnitPrice REAL, TaxExclusiveTotal REAL, TaxInclusiveTotal REAL,
  TaxCode TEXT, GSTAmount REAL);
CREATE TABLE ImportErrors(ImportErrorID INTEGER PRIMARY KEY, Description TEXT);
CREATE TABLE ImportWarnings(ImportWarningID INTEGER PRIMARY KEY, Description TEXT);
CREATE TABLE InternalODBCErrors(NativeErrorNumber INTEGER PRIMARY KEY, Description TEXT);

CREATE TABLE Import_Customer_Cards(RecordID INTEGER, CardID TEXT, CoLastName TEXT, FirstName TEXT,
  Address1AddressLine1 TEXT, Address1AddressLine2 TEXT, Address1AddressLine3 TEXT, Address1City TEXT,
  Address1State TEXT, Address1PostCode TEXT, Address1Country TEXT, Address1Phone1 TEXT, Address1Fax TEXT,
  Address1Email TEXT, InvoiceDelivery TEXT);
CREATE TRIGGER ImportCard AFTER INSERT ON Import_Customer_Cards BEGIN
  SELECT RAISE(ABORT, 'Card ID not unique') FROM Cards WHERE CardIdentification = trim(NEW.CardID)
    AND trim(NEW.CardID) NOT IN ('', '*None') AND CardRecordID IS NOT NEW.RecordID;
  SELECT RAISE(ABORT, 'Record ID not found') WHERE NEW.RecordID IS NOT NULL
    AND NOT EXISTS (SELECT 1 FROM Cards WHERE CardRecordID = NEW.RecordID);
  UPDATE Cards SET CardIdentification = coalesce(nullif(trim(NEW.CardID), ''), '*None') WHERE CardRecordID = NEW.RecordID;
  INSERT INTO Cards(CardIdentification, Name, LastName, FirstName, IsIndividual)
    SELECT coalesce(nullif(trim(NEW.CardID), ''), '*None'), NEW.CoLastName || ifnull(', ' || nullif(NEW.FirstName, ''), ''),
      NEW.CoLastName, ifnull(NEW.FirstName, ''), CASE WHEN ifnull(NEW.FirstName, '') = '' THEN 'N' ELSE 'Y' END
    WHERE NEW.RecordID IS NULL;
  INSERT INTO Address(CardRecordID, Street, StreetLine1, StreetLine2, StreetLine3, StreetLine4, City, State, Postcode,
      Country, Phone1, Phone2, Phone3, Fax, Email)
    SELECT (SELECT max(CardRecordID) FROM Cards), trim(ifnull(NEW.Address1AddressLine1, '') || char(13, 10) || ifnull(NEW.Address1AddressLine2, '')
      || char(13, 10) || ifnull(NEW.Address1AddressLine3, ''), char(13, 10, 32)), ifnull(NEW.Address1AddressLine1, ''),
      ifnull(NEW.Address1AddressLine2, ''), ifnull(NEW.Address1AddressLine3, ''), '', ifnull(NEW.Address1City, ''),
      ifnull(NEW.Address1State, ''), ifnull(NEW.Address1PostCode, ''), ifnull(NEW.Address1Country, ''),
      ifnull(NEW.Address1Phone1, ''), '', '', ifnull(NEW.Address1Fax, ''), ifnull(NEW.Address1Email, '')
    WHERE NEW.RecordID IS NULL;
END;

CREATE TABLE Import_Item_Sales(RecordID INTEGER, CustomersNumber TEXT, InvoiceNumber TEXT, SaleDate TEXT, Memo TEXT,
  ItemNumber TEXT, DeliveryStatus TEXT, Quantity REAL, ExTaxPrice REAL, IncTaxPrice REAL, ExTaxTotal REAL,
  IncTaxTotal REAL, ShippingDate TEXT, TaxCode TEXT, GSTAmount REAL, PaymentIsDue INTEGER, SaleStatus TEXT,
  AmountPaid REAL, DiscountDays INTEGER, BalanceDueDays INTEGER, PercentDiscount REAL, PercentMonthlyCharge REAL);
-- one sale per card + InvoiceNumber + CustomersNumber; each row adds a line (dates come as dd/mm/yyyy)
CREATE TRIGGER ImportSale AFTER INSERT ON Import_Item_Sales BEGIN
  SELECT RAISE(ABORT, 'Card Record ID not found') WHERE NOT EXISTS (SELECT 1 FROM Cards WHERE CardRecordID = NEW.RecordID);
  SELECT RAISE(ABORT, 'Item Number not found') WHERE NOT EXISTS (SELECT 1 FROM Items WHERE ItemNumber = NEW.ItemNumber);
  INSERT INTO Sales(CardRecordID, InvoiceNumber, CustomerPONumber, InvoiceDate, ShipToAddress, Memo)
    SELECT NEW.RecordID, NEW.InvoiceNumber, NEW.CustomersNumber,
      CASE WHEN NEW.SaleDate GLOB '[0-9][0-9]/[0-9][0-9]/[0-9][0-9][0-9][0-9]*' THEN substr(NEW.SaleDate, 7, 4) || '-'
        || substr(NEW.SaleDate, 4, 2) || '-' || substr(NEW.SaleDate, 1, 2) ELSE NEW.SaleDate END,
      (SELECT trim(Street || char(13, 10) || trim(City || ' ' || State || ' ' || Postcode)) FROM Address
        WHERE CardRecordID = NEW.RecordID ORDER BY Location LIMIT 1), NEW.Memo
    WHERE NOT EXISTS (SELECT 1 FROM Sales WHERE CardRecordID = NEW.RecordID AND InvoiceNumber IS NEW.InvoiceNumber
      AND CustomerPONumber IS NEW.CustomersNumber);
  INSERT INTO ItemSaleLinesAll(SaleID, ItemID, Quantity, TaxExclusiveUnitPrice, TaxInclusiveUnitPrice,
      TaxExclusiveTotal, TaxInclusiveTotal, TaxCode, GSTAmount)
    SELECT SaleID, (SELECT ItemID FROM Items WHERE ItemNumber = NEW.ItemNumber), NEW.Quantity, NEW.ExTaxPrice,
      NEW.IncTaxPrice, NEW.ExTaxTotal, NEW.IncTaxTotal, NEW.TaxCode, NEW.GSTAmount
    FROM Sales WHERE CardRecordID = NEW.RecordID AND InvoiceNumber IS NEW.InvoiceNumber
      AND CustomerPONumber IS NEW.CustomersNumber;
  UPDATE Sales SET TotalPaid = round(TotalPaid + ifnull(NEW.AmountPaid, 0), 2),
      OutstandingBalance = round(OutstandingBalance + ifnull(NEW.IncTaxTotal, 0) - ifnull(NEW.AmountPaid, 0), 2)
    WHERE CardRecordID = NEW.RecordID AND InvoiceNumber IS NEW.InvoiceNumber AND CustomerPONumber IS NEW.CustomersNumber;
END;
