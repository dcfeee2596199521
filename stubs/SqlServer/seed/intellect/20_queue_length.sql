-- Stand-in data of the platform's database: queue detectors (each on a camera) and their queue-length
-- measurements, read by the procedure wt2_get_queue_length_report.
CREATE TABLE IF NOT EXISTS OBJ_QUEUE_DETECTOR (id nvarchar(50) PRIMARY KEY, name nvarchar(100), parent_id nvarchar(50));
INSERT INTO OBJ_QUEUE_DETECTOR (id, name, parent_id) VALUES ('1', 'Checkout 1', '1');

CREATE TABLE IF NOT EXISTS QUEUE_LENGTH (obj_id nvarchar(50), date datetime, length int);
INSERT INTO QUEUE_LENGTH (obj_id, date, length) VALUES
    ('1', '2024-01-01 10:00:00', 2), ('1', '2024-01-01 10:05:00', 4), ('1', '2024-01-01 10:10:00', 3);
