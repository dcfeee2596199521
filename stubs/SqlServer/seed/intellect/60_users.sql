-- Stand-in data: the platform's users who log on to the web application (007), with the MD5 hash
-- (lower-case hex) of their passwords and their roles, comma-separated.
CREATE TABLE OBJ_USER (id TEXT PRIMARY KEY, name TEXT, password_hash TEXT, roles TEXT);
INSERT INTO OBJ_USER VALUES ('1', 'admin', '0192023a7bbd73250516f069df18b500', 'Administrator');
INSERT INTO OBJ_USER VALUES ('2', 'user', '6ad14ba9986e3615423dfca256d04e3f', '');
