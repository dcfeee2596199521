-- Sample of the platform's post-update script (stand-in data for tries and tests of 003 RemoteProtocolConnector).
-- The tool runs only the batch that creates the PROTOCOL table.
CREATE TABLE [dbo].[PROTOCOL] (
    [objtype] nvarchar(50) NULL,
    [objid] nvarchar(50) NULL,
    [action] nvarchar(50) NULL,
    [region_id] nvarchar(50) NULL,
    [param0] nvarchar(255) NULL,
    [param1] nvarchar(255) NULL,
    [param2] nvarchar(255) NULL,
    [param3] nvarchar(255) NULL,
    [user_param_double] float NULL,
    [date] datetime NULL,
    [time] datetime NULL,
    [time2] datetime NULL,
    [owner] nvarchar(50) NULL,
    [pk] uniqueidentifier NOT NULL PRIMARY KEY
)
GO
CREATE INDEX [IX_PROTOCOL_date] ON [dbo].[PROTOCOL] ([date])
GO
