-- A database of character columns only, served by the SQL Server stand-in as "Text".
CREATE TABLE Phrase (Words nvarchar(20));
INSERT INTO Phrase VALUES ('hello'), ('world');
