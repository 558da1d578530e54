-- The stand-in's own SQL: Oracle forms that the given SQL uses and MariaDB's Oracle mode lacks.
-- Loaded into each schema's database by mariadb.sh.
DELIMITER //
-- TO_DATE(text, format): Oracle's date formats turned into STR_TO_DATE's; a value that is already a date passes as it is.
CREATE OR REPLACE FUNCTION TO_DATE(p_text VARCHAR2, p_format VARCHAR2) RETURN DATETIME DETERMINISTIC AS
BEGIN
  RETURN COALESCE(STR_TO_DATE(p_text, REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(UPPER(p_format),
    'HH24', '%H'), 'MI', '%i'), 'SS', '%s'), 'YYYY', '%Y'), 'RRRR', '%Y'), 'MON', '%b'), 'MM', '%m'), 'DD', '%d'), 'YY', '%y')), CAST(p_text AS DATETIME));
END;
//
DELIMITER ;
