-- ExamData for SQL Server 2005: the answer sheet's respondents, their answers and AddNewUser.
CREATE DATABASE ExamData COLLATE Chinese_PRC_CI_AS
GO
USE ExamData
GO
CREATE TABLE tUser (
    fUserID int IDENTITY(1,1) PRIMARY KEY,
    fUserName varchar(50),
    fPhone varchar(100),
    fIDCard varchar(50)
)
GO
CREATE TABLE tAnswer (
    fUserID int,
    fQuestionID int,
    fAnswer varchar(50)
)
GO
CREATE PROCEDURE AddNewUser
    @fUserName varchar(50),
    @fPhone varchar(100),
    @fIDCard varchar(50),
    @fUserID int OUTPUT
AS
    INSERT INTO tUser (fUserName, fPhone, fIDCard) VALUES (@fUserName, @fPhone, @fIDCard)
    SET @fUserID = SCOPE_IDENTITY()
GO
