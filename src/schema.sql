-- The product's own tables, views, sequences and procedures that the jobs read, in their plainest
-- form, one database for each Oracle schema.
USE valtalix;

-- Settlement rows of each client and firm, with the posted invoice of each settlement.
CREATE TABLE client_sett_mst (loginname VARCHAR(10), partycode VARCHAR(20), trx_type VARCHAR(2), sett_no VARCHAR(20), sett_type VARCHAR(20),
  invstamp VARCHAR(1), invpostdt VARCHAR(30));

-- Employees of the HR feed and their payroll, bank and branch details (Sydalia.utinew.getNorkom).
CREATE TABLE sydalia_techhr_tbl (payroll_number VARCHAR(20), employee_name VARCHAR(60), branch_name VARCHAR(40), maxpayroll_region VARCHAR(40),
  basic_salary NUMBER(14,2), end_date DATE);
CREATE TABLE thtinfo (thtempnumber VARCHAR(20), thtfirmnumber VARCHAR(10), thtprovider VARCHAR(40), pensioner VARCHAR(1), thtpensioner VARCHAR(1),
  bank VARCHAR(10), branch VARCHAR(10), accountno VARCHAR(30), idnumber VARCHAR(30));
CREATE TABLE finfo (employeenumber VARCHAR(20), firmnumber VARCHAR(10), firstname VARCHAR(40));
CREATE TABLE tdbank (bank VARCHAR(10), firmnumber VARCHAR(10), bankname VARCHAR(60));
CREATE TABLE tdbranch (branch VARCHAR(10), bank VARCHAR(10), firmnumber VARCHAR(10), branchname VARCHAR(60));

-- The common library's tables (Ldcommon.ldclasslibrary, LdAddon.ldclasslibrary and the statement classes).
CREATE TABLE LD_SETUP_PARAMETERS (FIRMNUMBER VARCHAR(10), SETUP_GROUP NUMBER(5), SETUP_LEVEL NUMBER(5), PARAMETER_NAME VARCHAR(60), PARAMETER_VALUE VARCHAR(200));
CREATE TABLE LD_PERIOD_LOCKS (FIRMNUMBER VARCHAR(10), MODULE_CODE VARCHAR(20), SERIES_CODE VARCHAR(20), LOCK_FROM DATE, LOCK_TO DATE);
CREATE TABLE LD_CLOSING_RATES (FIRMNUMBER VARCHAR(10), SCRIP_CODE VARCHAR(20), RATE_DATE DATE, CLOSING_RATE NUMBER(16,4));
CREATE TABLE LD_IMPORT_FILES (FIRMNUMBER VARCHAR(10), USERID VARCHAR(30), IMPORT_DATE DATE, FILE_TYPE VARCHAR(30), FILE_NAME VARCHAR(400),
  EXCHANGE_CODE VARCHAR(20), SERIES_CODE VARCHAR(20), STATUS NUMBER(5), TOTAL_RECORDS NUMBER(12), IMPORTED_RECORDS NUMBER(12), FILE_SIZE NUMBER(14),
  FILE_TIME DATE, ERROR_COUNT NUMBER(12), AMOUNT NUMBER(18,2));
CREATE TABLE LD_SETTLEMENT_MASTER (FIRMNUMBER VARCHAR(10), SETTLEMENT_TYPE NUMBER(5), EXCHANGE_CODE VARCHAR(20), SETTLEMENT_NO VARCHAR(20),
  START_DATE DATE, END_DATE DATE, NSTATUS VARCHAR(10), CNTS_REF VARCHAR(40));
CREATE TABLE LD_CLIENT_MASTER (FIRMNUMBER VARCHAR(10), AD1_CLIENT_CODE VARCHAR(20), AD1_CLIENT_NAME VARCHAR(100), AD1_BRANCH_CODE VARCHAR(20),
  PARENTSCHEME VARCHAR(20), ACTIVE NUMBER(1), DEALER_CODE VARCHAR(20), FAMILY_CODE VARCHAR(20), INTRODUCER_CODE VARCHAR(20),
  TEAMLEADER_CODE VARCHAR(20), RELATIONSHIP_CODE VARCHAR(20));
CREATE TABLE LD_CLIENT_STATEMENT (FIRMNUMBER VARCHAR(10), CLIENT_CODE VARCHAR(20), PRODUCT_CODE VARCHAR(20), EXCHANGE_CODE VARCHAR(20), TRAN_DATE DATE,
  NARRATION VARCHAR(200), AMOUNT NUMBER(18,2));
CREATE TABLE LD_GLOBAL_TRANSACTIONS (FIRMNUMBER VARCHAR(10), CLIENT_CODE VARCHAR(20), PRODUCT_CODE VARCHAR(20), TRAN_DATE DATE, TRAN_TYPE VARCHAR(20),
  QUANTITY NUMBER(18,4), AMOUNT NUMBER(18,2));

-- Ledger postings of each client, and the routing of each client's settlement invoices
-- (dalvezo.AtombankImporter's pay-in details).
CREATE TABLE ledger (loginname VARCHAR(10), clientcode VARCHAR(20), partycode VARCHAR(20), acname VARCHAR(20), sett_no VARCHAR(20), sett_type VARCHAR(20), voudt VARCHAR(20),
  voucherentryflag VARCHAR(20), narration VARCHAR(200), narr VARCHAR(200), product VARCHAR(20), ldauserid VARCHAR(40), is_account VARCHAR(1));
CREATE TABLE settlement_routing_details (clientcode VARCHAR(20), invpath VARCHAR(200), routing_wef DATE, routing_to DATE);

-- Miscellaneous switches of each firm (Galvetro.Kotakaddon.Makesegmentzero).
CREATE TABLE ld_misc (firm_number VARCHAR(10), usecatssegmentzero VARCHAR(1));

-- Contract notes' attachments and their bounce records (Galvetro.Kotakaddon.Interestdigitalclifilter).
CREATE TABLE contract_memo (firmnumber VARCHAR(4), financialyear NUMBER(9), attachmentlineno VARCHAR(60), attachfilepath VARCHAR(150));
CREATE TABLE contract_bounce (firmnumber VARCHAR(4), financialyear NUMBER(9), attachmentlineno VARCHAR(60), bouncerateflag VARCHAR(32),
  additionalreason VARCHAR(1000), bouncereasoncomment VARCHAR(1000), remarks VARCHAR(255), effectivefrom DATE, effectiveto DATE);
