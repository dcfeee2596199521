-- Stand-in data for the SQL Server stand-in: the platform's persons (OBJ_PERSON); id '*' is the administrator, parent_id the department.
CREATE TABLE OBJ_PERSON (id TEXT PRIMARY KEY, parent_id TEXT, name TEXT, surname TEXT, patronymic TEXT, guid TEXT);
INSERT INTO OBJ_PERSON (id, parent_id, name, surname, patronymic, guid) VALUES
    ('*', '', 'Administrator', '', '', '0f2b7f4e-1c1d-4a51-9d8e-5a0c2b3d4e01'),
    ('1', '2', 'Ivan', 'Petrov', 'Sergeevich', '6c1a9b2e-7d3f-4e58-8a90-1b2c3d4e5f02'),
    ('2', '2', 'Anna', 'Smirnova', '', 'a4e8c6d2-3b5f-4a71-9c0e-2d3e4f5a6b03');
