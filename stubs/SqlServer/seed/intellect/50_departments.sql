-- Stand-in data for the SQL Server stand-in: the platform's departments (OBJ_DEPARTMENT), owner_id is the parent's id.
CREATE TABLE OBJ_DEPARTMENT (id TEXT PRIMARY KEY, name TEXT, owner_id TEXT);
INSERT INTO OBJ_DEPARTMENT (id, name, owner_id) VALUES
    ('1', 'Head office', ''),
    ('2', 'Security', '1'),
    ('3', 'Accounting', '1'),
    ('4', 'Warehouse', '0');
