-- Stand-in data of the platform's database: its event protocol, which 003 RemoteProtocolConnector moves into
-- a database of its own.
CREATE TABLE IF NOT EXISTS PROTOCOL (objtype nvarchar(50), objid nvarchar(50), action nvarchar(50), region_id nvarchar(50),
    param0 nvarchar(255), param1 nvarchar(255), param2 nvarchar(255), param3 nvarchar(255), user_param_double float,
    date datetime, time datetime, time2 datetime, owner nvarchar(50), pk uniqueidentifier NOT NULL PRIMARY KEY);
INSERT INTO PROTOCOL (objtype, objid, action, region_id, date, time, owner, pk) VALUES
    ('CAM', '1', 'REC', '1', '2024-01-02 00:00:00', '2024-01-02 10:00:00', 'SERVER1', '0B0E5A34-6F0D-4E62-9D1B-5F3C3E6A1001'),
    ('CAM', '2', 'MD_START', '1', '2024-01-02 00:00:00', '2024-01-02 10:05:00', 'SERVER1', '0B0E5A34-6F0D-4E62-9D1B-5F3C3E6A1002');
