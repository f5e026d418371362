-- The sample database the SQL Server stand-in serves as "Sample": tables with and without
-- keys, foreign keys, character columns holding values, and procedures with parameters.
CREATE TABLE Customer (
    CustomerID INTEGER PRIMARY KEY AUTOINCREMENT,
    Name nvarchar(50) NOT NULL,
    State nchar(2),
    Active bit,
    Created datetime
);
CREATE TABLE Product (
    Code nvarchar(10) PRIMARY KEY,
    Description nvarchar(100),
    Price nvarchar(20)
);
-- A table of the schema sales, held by the stand-in as [sales.Territory].
CREATE TABLE [sales.Territory] (TerritoryID INTEGER PRIMARY KEY AUTOINCREMENT, Name nvarchar(20));
CREATE TABLE Orders (
    OrderID INTEGER PRIMARY KEY,
    CustomerID int REFERENCES Customer (CustomerID),
    ProductCode nvarchar(10) REFERENCES Product (Code),
    Quantity int,
    Status nvarchar(10)
);
CREATE TABLE AuditLog (
    Message nvarchar(200),
    Logged datetime
);
INSERT INTO Customer (Name, State, Active, Created) VALUES
    ('Ada', 'CA', 1, '2024-01-05'), ('Brian', 'NY', 0, '2024-02-11'), ('Chen', 'TX', 1, '2024-03-20'),
    ('Dana', 'CA', 1, '2024-04-02'), ('Eve', 'WA', 0, '2024-05-17');
INSERT INTO Product VALUES ('P-100', 'Widget', '4.50'), ('P-200', 'Gadget', '12.00'), ('P-300', 'Gizmo', '7.25');
INSERT INTO [sales.Territory] (Name) VALUES ('West'), ('East'), ('West');
INSERT INTO Orders VALUES (1, 1, 'P-100', 3, 'Open'), (2, 2, 'P-200', 1, 'Shipped'), (3, 1, 'P-300', 2, 'Open'),
    (4, 3, 'P-100', 5, 'Shipped'), (5, 4, 'P-200', 1, 'Open');
INSERT INTO AuditLog VALUES ('Created', '2024-01-05'), ('Updated', '2024-02-11');
GO
CREATE PROCEDURE dbo.GetCustomerOrders
    @CustomerID nvarchar(10),
    @State nchar(2) = NULL
AS
BEGIN
    SET NOCOUNT ON
    SELECT o.OrderID, o.Quantity, o.Status
    FROM Orders o
        JOIN Customer c ON c.CustomerID = o.CustomerID
    WHERE o.CustomerID = @CustomerID AND (@State IS NULL OR c.State = @State)
END
GO
CREATE PROCEDURE dbo.SetOrderStatus
    @OrderID int,
    @Status nvarchar(10)
AS
    UPDATE Orders SET Status = @Status WHERE OrderID = @OrderID
GO
