-- A database built to trip each rule of the assessment, served by the SQL Server stand-in as "Rules".
CREATE TABLE Notes (Body nvarchar(100), Created datetime);
CREATE TABLE Region (RegionID INTEGER PRIMARY KEY, Name nvarchar(50), StateCode nchar(2), Zone nchar(2));
CREATE TABLE Category (CategoryCode nvarchar(10) PRIMARY KEY, Label nvarchar(50));
CREATE TABLE Customer (CustomerID INTEGER PRIMARY KEY AUTOINCREMENT, Name nvarchar(50), IsActive bit, Active bit,
    JoinedDate datetime, RegionID int, Points nvarchar(10), Verified nvarchar(1));
CREATE TABLE Account (AccountID INTEGER PRIMARY KEY AUTOINCREMENT, Owner int REFERENCES Customer (CustomerID));
CREATE TABLE Invoice (InvoiceID INTEGER PRIMARY KEY AUTOINCREMENT, CustomerID int REFERENCES Customer (CustomerID),
    AccountID int REFERENCES Account (AccountID));
CREATE TABLE Orders (OrderID INTEGER PRIMARY KEY AUTOINCREMENT, AccountID nvarchar(10), Status nvarchar(10));
CREATE TABLE Transfer (ID INTEGER PRIMARY KEY AUTOINCREMENT, FromAccount int REFERENCES Account (AccountID), ToAccount int REFERENCES Account (AccountID));
CREATE TABLE Batch (ID INTEGER PRIMARY KEY AUTOINCREMENT);
INSERT INTO Notes VALUES ('First', '2024-01-01');
INSERT INTO Region VALUES (1, 'West', 'CA', 'NE'), (2, 'East', 'NY', 'NE'), (3, 'South', 'TX', 'NE');
INSERT INTO Category VALUES ('A', 'Tools');
INSERT INTO Customer (Name, IsActive, Active, JoinedDate, RegionID, Points, Verified) VALUES
    ('Ada', 1, 1, '2024-01-05', 1, '10', '1'), ('Bo', 0, 0, '2024-02-06', 2, '25', '0'), ('Cy', 1, 1, '2024-03-07', 3, '40', '1');
INSERT INTO Account (Owner) VALUES (1), (2);
INSERT INTO Invoice (CustomerID, AccountID) VALUES (1, 1);
INSERT INTO Orders (AccountID, Status) VALUES ('1', 'Open'), ('2', 'Open'), ('1', 'Open'), ('2', 'Open'), ('1', 'Open'),
    ('2', 'Open'), ('1', 'Open'), ('2', 'Open'), ('1', 'Open'), ('2', 'Open'), ('1', 'Shipped'), ('2', 'Shipped'),
    ('1', 'Shipped'), ('2', 'Shipped'), ('1', 'Shipped'), ('2', 'Shipped'), ('1', 'Shipped'), ('2', 'Shipped'),
    ('1', 'Shipped'), ('2', 'Shipped'), ('1', 'Shipped'), ('2', 'Shipped');
GO
CREATE PROCEDURE dbo.MismatchedTypes
    @AccountID nvarchar(10),
    @Points int
AS
BEGIN
    SELECT Owner FROM Account WHERE AccountID = @AccountID
    UPDATE Customer SET Points = @Points WHERE CustomerID = 1
    IF @Points = 'many'
        SET NOCOUNT ON
END
GO
CREATE PROCEDURE dbo.MatchingTypes
    @CustomerID int,
    @Name nvarchar(50) = NULL OUTPUT
AS
BEGIN
    DECLARE @Count int
    SELECT Name FROM Customer c WHERE c.CustomerID = @CustomerID AND (Name = @Name OR @Name IS NULL)
    SET @Count = (SELECT COUNT(*) FROM Orders)
    UPDATE Customer SET Name = @Name WHERE CustomerID = @CustomerID
    RETURN @Count
END
GO
CREATE PROCEDURE dbo.Broken
    @CustomerID int
AS
BEGIN
    SELECT FROM WHERE
END
GO
