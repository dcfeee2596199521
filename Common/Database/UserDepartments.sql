-- The departments each user of the reporting system has chosen, per plug-in type (PluginType's value).
CREATE TABLE [dbo].[UserDepartments] (
    [Id] int IDENTITY(1,1) PRIMARY KEY,
    [UserName] nvarchar(256) NOT NULL,
    [PluginType] int NOT NULL,
    [DepartmentId] nvarchar(50) NOT NULL
)
