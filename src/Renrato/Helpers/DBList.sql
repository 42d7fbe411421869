CREATE TABLE DBList (
    DBListID INT NOT NULL PRIMARY KEY,
    DBType INT NOT NULL,
    DBName VARCHAR(255) NOT NULL,
    DBLocation VARCHAR(255) NOT NULL,
    DisplayName VARCHAR(255) NOT NULL,
    Description VARCHAR(255) NULL,
    DBUserName VARCHAR(255) NULL,
    DBPassword VARCHAR(255) NULL,
    DBServerPort VARCHAR(10) NULL,
    ConnectionType INT NULL,
    AuthenticationMode INT NULL
)
