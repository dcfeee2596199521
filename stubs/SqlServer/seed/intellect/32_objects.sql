-- Stand-in data for the SQL Server stand-in: the platform's object types, objects and the events (actions) each type raises, with display names.
CREATE TABLE OBJECT_TYPES (objtype TEXT PRIMARY KEY, name TEXT);
INSERT INTO OBJECT_TYPES (objtype, name) VALUES
    ('CAM', 'Camera'),
    ('GRABBER', 'Video capture card');
CREATE TABLE OBJECT_NAMES (objtype TEXT, objid TEXT, name TEXT);
INSERT INTO OBJECT_NAMES (objtype, objid, name) VALUES
    ('CAM', '1', 'Entrance camera'),
    ('CAM', '2', 'Parking camera'),
    ('GRABBER', '1', 'Grabber 1');
CREATE TABLE OBJECT_EVENTS (objtype TEXT, action TEXT, name TEXT);
INSERT INTO OBJECT_EVENTS (objtype, action, name) VALUES
    ('CAM', 'MD_START', 'Motion detected'),
    ('CAM', 'DISARM', 'Camera disarmed'),
    ('GRABBER', 'SIGNAL_LOST', 'Signal lost');
