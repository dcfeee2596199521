-- Stand-in data of the platform's database: cameras (with their IP addresses) and time zones.
-- GUIDs are written in upper case, as the stand-in sends uniqueidentifier parameters.
CREATE TABLE IF NOT EXISTS OBJ_CAM (id nvarchar(50) PRIMARY KEY, name nvarchar(100), parent_id nvarchar(50), ip nvarchar(50));
INSERT INTO OBJ_CAM (id, name, parent_id, ip) VALUES ('1', 'Camera 1', '1', '127.0.0.1'), ('2', 'Camera 2', '1', '127.0.0.1');

CREATE TABLE IF NOT EXISTS OBJ_TIMEZONE (id uniqueidentifier PRIMARY KEY, name nvarchar(100), parent_id nvarchar(50), time1 time, time2 time);
INSERT INTO OBJ_TIMEZONE (id, name, parent_id, time1, time2) VALUES
    ('6F1B3C1E-2D4A-4B8E-9C1D-0A1B2C3D4E5F', 'Working hours', '', '09:00:00', '18:00:00');
CREATE VIEW IF NOT EXISTS V_SimpleIntellectTimezones AS SELECT id AS Id, name AS Name, time1 AS Time1, time2 AS Time2 FROM OBJ_TIMEZONE;
