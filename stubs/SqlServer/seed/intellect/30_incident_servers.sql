-- Stand-in data for the SQL Server stand-in: the platform's incident servers (OBJ_INC_SERVER), whose ids the incident reports ask the incident manager about.
CREATE TABLE OBJ_INC_SERVER (id TEXT PRIMARY KEY, name TEXT, parent_id TEXT);
INSERT INTO OBJ_INC_SERVER (id, name, parent_id) VALUES
    ('1', 'Incident server 1', ''),
    ('2', 'Incident server 2', '');
