CREATE TABLE [dbo].[ScheduleItem] ([ScheduleItemId] int IDENTITY(1,1) PRIMARY KEY, [Owner] nvarchar(256), [StartTime] datetime, [RepeatMinutes] int);
CREATE TABLE [dbo].[ReportRule] ([RuleId] int IDENTITY(1,1) PRIMARY KEY, [Owner] nvarchar(256), [Name] nvarchar(256), [Description] nvarchar(max), [ReportGuid] uniqueidentifier, [Parameters] varbinary(max));
CREATE TABLE [dbo].[ReportTask] ([TaskId] int IDENTITY(1,1) PRIMARY KEY, [Owner] nvarchar(256), [Active] bit, [ScheduleItemId] int, [Folders] nvarchar(max), [EmailAddresses] nvarchar(max), [LastRunTime] datetime, [LastActivationTime] datetime);
CREATE TABLE [dbo].[ReportTaskRule] ([Id] int IDENTITY(1,1) PRIMARY KEY, [TaskId] int, [RuleId] int);
CREATE TABLE [dbo].[ReportSystemProfile] ([Id] int IDENTITY(1,1) PRIMARY KEY, [UserName] nvarchar(256), [Lang] nvarchar(16), [ShowTitlesOnVideo] bit, [Email] nvarchar(256));
