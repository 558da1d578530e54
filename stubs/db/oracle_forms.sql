-- The stand-in's own SQL: Oracle forms that the given SQL uses and MariaDB's Oracle mode lacks.
-- Loaded into each schema's database by mariadb.sh.
DELIMITER //
-- TO_DATE(text, format): Oracle's date format turned into STR_TO_DATE's, a month number also read as
-- its name, as Oracle reads it; a value that is already a date passes as it is.
CREATE OR REPLACE FUNCTION TO_DATE_FORMAT(p_format VARCHAR2) RETURN VARCHAR2 DETERMINISTIC AS
BEGIN
  RETURN REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(UPPER(p_format),
    'HH24', '%H'), 'MI', '%i'), 'SS', '%s'), 'YYYY', '%Y'), 'RRRR', '%Y'), 'MON', '%b'), 'MM', '%m'), 'DD', '%d'), 'YY', '%y');
END;
//
CREATE OR REPLACE FUNCTION TO_DATE(p_text VARCHAR2, p_format VARCHAR2) RETURN DATETIME DETERMINISTIC AS
  v_format VARCHAR2(100) := TO_DATE_FORMAT(p_format);
BEGIN
  RETURN COALESCE(STR_TO_DATE(p_text, v_format), STR_TO_DATE(p_text, REPLACE(v_format, '%m', '%b')), CAST(p_text AS DATETIME));
END;
//
-- TO_DATE(text) in the default date format, DD-MON-RR, as the Oracle replacement names it.
CREATE OR REPLACE FUNCTION TO_DATE_1(p_text VARCHAR2) RETURN DATETIME DETERMINISTIC AS
BEGIN
  RETURN COALESCE(STR_TO_DATE(p_text, '%d-%b-%Y'), STR_TO_DATE(p_text, '%d-%b-%y'));
END;
//
-- TRUNC(date) and TRUNC(date, format), as the Oracle replacement names them: the day, or the first
-- day of the month, quarter or year.
CREATE OR REPLACE FUNCTION TRUNC_1(p_date DATETIME) RETURN DATETIME DETERMINISTIC AS
BEGIN
  RETURN CAST(CAST(p_date AS DATE) AS DATETIME);
END;
//
CREATE OR REPLACE FUNCTION TRUNC_2(p_date DATETIME, p_format VARCHAR2) RETURN DATETIME DETERMINISTIC AS
BEGIN
  RETURN CASE UPPER(p_format)
    WHEN 'MM' THEN CAST(DATE_FORMAT(p_date, '%Y-%m-01') AS DATETIME)
    WHEN 'MON' THEN CAST(DATE_FORMAT(p_date, '%Y-%m-01') AS DATETIME)
    WHEN 'Q' THEN CAST(MAKEDATE(YEAR(p_date), 1) + INTERVAL (QUARTER(p_date) - 1) QUARTER AS DATETIME)
    WHEN 'YYYY' THEN CAST(MAKEDATE(YEAR(p_date), 1) AS DATETIME)
    WHEN 'YEAR' THEN CAST(MAKEDATE(YEAR(p_date), 1) AS DATETIME)
    ELSE CAST(CAST(p_date AS DATE) AS DATETIME) END;
END;
//
-- TO_NUMBER(text): the number, NULL for an empty text.
CREATE OR REPLACE FUNCTION TO_NUMBER(p_text VARCHAR2) RETURN DOUBLE DETERMINISTIC AS
BEGIN
  RETURN CASE WHEN TRIM(p_text) IS NULL OR TRIM(p_text) = '' THEN NULL ELSE CAST(TRIM(p_text) AS DOUBLE) END;
END;
//
DELIMITER ;
