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
