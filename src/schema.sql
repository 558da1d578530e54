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
-- What marks an employee as changed (getNorkom's modified employees): HR decisions entered on a day (CYYDDD),
-- pay transactions of the codes that count, in the pay system's schema TTHPAYTRANS, pay-master and time-off
-- updates, and new starters not yet in the firm's records.
CREATE TABLE tsysdecision (thtempnumber VARCHAR(20), thtfirmnumber VARCHAR(10), dateentered NUMBER(7), sysdecision VARCHAR(10));
CREATE TABLE tthpaytrans.zpaytransaction (thtempnumber VARCHAR(20), thtfirmnumber VARCHAR(10), payday DATE, paytcode VARCHAR(10));
CREATE TABLE tthpaytrans.ztranscode (paytcode VARCHAR(10), payt23nearn VARCHAR(1));
CREATE TABLE tfinfomp (thtempnumber VARCHAR(20), firmnumber VARCHAR(10), updatedate DATE);
CREATE TABLE tfinfotimeoff (thtempnumber VARCHAR(20), firmnumber VARCHAR(10), updatedate DATE);
CREATE TABLE pthinfo (thtempnumber VARCHAR(20), thtfirmnumber VARCHAR(10), strdate VARCHAR(10));
CREATE TABLE tifinfo (thtempnumber VARCHAR(20), firmnumber VARCHAR(10));

-- The common library's tables (Ldcommon.ldclasslibrary, LdAddon.ldclasslibrary and the statement classes).
CREATE TABLE LD_SETUP_PARAMETERS (FIRMNUMBER VARCHAR(10), SETUP_GROUP NUMBER(5), SETUP_LEVEL NUMBER(5), BUSINESSACTCODE VARCHAR(20));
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

-- Payees of the firm's bank payment files, and the shape of a bank's payout rows (dalvezo.AtombankImporter.Atombankadd).
CREATE TABLE init.bank_payee (firm_number VARCHAR(10), bank VARCHAR(20), bank_cust_id VARCHAR(30), apaycompid VARCHAR(30), routing_code VARCHAR(20),
  bank_cust_name VARCHAR(100), bene_account_no VARCHAR(30), acc_type VARCHAR(10), bank_account_no VARCHAR(30), bank_routing_code VARCHAR(20),
  bank_email_id VARCHAR(100), bank_mobile_no VARCHAR(20), bank_company_code VARCHAR(20), bank_company_name VARCHAR(100), bank_cust_mobileno VARCHAR(20),
  bank_cust_add1 VARCHAR(100), bank_cust_add2 VARCHAR(100), bank_cust_add3 VARCHAR(100), bank_cust_add4 VARCHAR(100), bank_cust_pincode VARCHAR(10),
  bank_groupcode VARCHAR(20), bank_merchand_typecode VARCHAR(20), bank_batch_type VARCHAR(20), bank_country VARCHAR(20));
CREATE TABLE settlement_stock_xml (apaycompid VARCHAR(30), serial_no NUMBER(10), bank_cust_id VARCHAR(30), bank_routing_code VARCHAR(20),
  bank_cust_name VARCHAR(100), cheque_no VARCHAR(20), amount NUMBER(18,2), trans_date VARCHAR(20), routing_code VARCHAR(20), bank_account_no VARCHAR(30),
  settlement_type VARCHAR(20), settlement_type1 VARCHAR(20), location_of_payment VARCHAR(60), firm_number VARCHAR(10), pay_mode VARCHAR(20),
  bene_account_no VARCHAR(30), batch_typecode VARCHAR(20), bank_typecode VARCHAR(20), acc_type VARCHAR(10), bank_groupcode VARCHAR(20),
  bank_country VARCHAR(20), bank_email_id VARCHAR(100), filler1 VARCHAR(100));

-- Cheque bounce entries with their letters' details (dalvezo.AtombankImporter.Chqbouncerequest).
CREATE TABLE vudchbounce (scode VARCHAR(10), vtype VARCHAR(4), vbdocno VARCHAR(20), vbdate DATE, vcnumber VARCHAR(20), edate VARCHAR(10), 
  vcdate DATE, cbankname VARCHAR(60), cbranchname VARCHAR(60), chqno VARCHAR(20), chqdate DATE, chqamt NUMBER(18,2), 
  cmainremarks VARCHAR(200), entryloc VARCHAR(20), tnoby NUMBER(12), tvtype VARCHAR(4), pstatus VARCHAR(40), cchqinvalid VARCHAR(100), 
  cchqinvalid2 VARCHAR(100), cothers VARCHAR(100), cbankcode VARCHAR(20), cbranchcode VARCHAR(20), vcamount NUMBER(18,2), boxno VARCHAR(20), 
  boxno1 VARCHAR(20), exbranchname1 VARCHAR(60), exbranchname2 VARCHAR(60), exbranchname3 VARCHAR(60), exbranchname4 VARCHAR(60), 
  exbranchname5 VARCHAR(60), exbranchname6 VARCHAR(60), exbranchname7 VARCHAR(60), exbranchcode1 VARCHAR(20), exbranchcode2 VARCHAR(20), 
  exbranchcode3 VARCHAR(20), exbranchcode4 VARCHAR(20), exbranchcode5 VARCHAR(20), exbranchcode6 VARCHAR(20), cmainremarks1 VARCHAR(200), 
  cmainremarks2 VARCHAR(200), cmainremarks3 VARCHAR(200), cmainremarks4 VARCHAR(200), cmainremarks5 VARCHAR(200), cmainremarks6 VARCHAR(200), 
  cemailsms1 VARCHAR(100), cemailsms2 VARCHAR(100), cemailsms3 VARCHAR(100), cemailsms4 VARCHAR(100), cemailsms5 VARCHAR(100), 
  cemailsms6 VARCHAR(100), cpostoffice1 VARCHAR(100), cpostoffice2 VARCHAR(100), cpostoffice3 VARCHAR(100), cpostoffice4 VARCHAR(100), 
  cpostoffice5 VARCHAR(100), cpostoffice6 VARCHAR(100), cirno NUMBER(12), cirdate DATE, cchqclgacc NUMBER(12), cbouncereason VARCHAR(200), 
  crejectionremarks VARCHAR(200), cwrreason VARCHAR(200), cemail VARCHAR(100), cactionremarks VARCHAR(200), cheqdoclocation VARCHAR(100), 
  cchqdisposed VARCHAR(10), cskipchqentry VARCHAR(10), cacctformno VARCHAR(20), cposno VARCHAR(20), cnriremarks VARCHAR(200), 
  ctransferacno VARCHAR(30), ctransferbank VARCHAR(60), client VARCHAR(20), ledname VARCHAR(100), bsegment VARCHAR(20), 
  fasegment VARCHAR(20), aircode VARCHAR(20), airarn VARCHAR(20), remdetails VARCHAR(200), famobile VARCHAR(20), faemail VARCHAR(100), 
  entryfor VARCHAR(20), cgroup VARCHAR(20), cfor VARCHAR(20), dealer VARCHAR(20), teamleader VARCHAR(20), introducer VARCHAR(20), 
  relationship VARCHAR(20));

-- Bank payments loaded from an uploaded pipe-delimited file (dalvezo.AtombankImporter.PaymentImportMirolio).
CREATE TABLE payments_stg2 (id VARCHAR(20), calldate DATE, core_id VARCHAR(40), core_name VARCHAR(40), client_name VARCHAR(100), setupmonth VARCHAR(10),
  setupyear VARCHAR(10), semester VARCHAR(10), acadamicyear VARCHAR(20), importcollege VARCHAR(60), bank_code VARCHAR(20), amount NUMBER(18,2),
  chequeno VARCHAR(20), chequeamount NUMBER(18,2), summarycode VARCHAR(20), chequedesc VARCHAR(100), chequedate VARCHAR(30), dddate VARCHAR(30),
  receiptdt VARCHAR(30), receiptno VARCHAR(20), receiptyear VARCHAR(10), receiptmonth VARCHAR(10), receiptnoinit VARCHAR(20), fulldolutionmode VARCHAR(60),
  remarks_udffield VARCHAR(200), passed_field_a22_text VARCHAR(200), billno VARCHAR(20), bankaccountdesc VARCHAR(100), referal_amt NUMBER(18,2),
  referal_name VARCHAR(100), firm_number VARCHAR(10), financial_year VARCHAR(9), main_filename VARCHAR(200));
DELIMITER //
-- Loads each line of the uploaded file (its fields split at '|') into PAYMENTS_STG2, in place of the earlier load.
CREATE OR REPLACE PROCEDURE proc_remxml(firm_number VARCHAR2, financial_year VARCHAR2, tfilename VARCHAR2, tmainfilename VARCHAR2, tvirtualpath VARCHAR2) AS
  v_text LONGTEXT;
  v_line VARCHAR2(4000);
  v_at INT;
BEGIN
  v_text := LOAD_FILE(CONCAT(RTRIM(tvirtualpath), '/', RTRIM(tfilename)));
  IF v_text IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'the uploaded file cannot be read';
  END IF;
  DELETE FROM payments_stg2;
  WHILE LENGTH(v_text) > 0 LOOP
    v_at := INSTR(v_text, CHR(10));
    IF v_at = 0 THEN v_at := LENGTH(v_text) + 1; END IF;
    v_line := REPLACE(SUBSTR(v_text, 1, v_at - 1), CHR(13), '');
    v_text := SUBSTR(v_text, v_at + 1);
    IF LENGTH(v_line) > 0 THEN
      INSERT INTO payments_stg2 (id, calldate, core_id, core_name, summarycode, setupyear, setupmonth, receiptno, chequedate, chequeamount, amount,
        bank_code, client_name, fulldolutionmode, remarks_udffield, acadamicyear, receiptdt, bankaccountdesc, importcollege, semester,
        firm_number, financial_year, main_filename)
      VALUES (SUBSTRING_INDEX(v_line, '|', 1), SYSDATE, SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 2), '|', -1),
        SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 3), '|', -1), SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 4), '|', -1),
        SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 7), '|', -1), SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 8), '|', -1),
        SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 9), '|', -1), SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 10), '|', -1),
        SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 11), '|', -1), SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 11), '|', -1),
        SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 12), '|', -1), SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 18), '|', -1),
        SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 19), '|', -1), SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 21), '|', -1),
        SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 22), '|', -1), SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 23), '|', -1),
        SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 24), '|', -1), SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 25), '|', -1),
        SUBSTRING_INDEX(SUBSTRING_INDEX(v_line, '|', 26), '|', -1), firm_number, financial_year, tmainfilename);
    END IF;
  END LOOP;
END;
//
DELIMITER ;

-- Import setup, series numbers, exchanges and the system date; the bank's raw payments and the imported vouchers
-- (dalvezo.AtombankImporter.Yesbankadd and AtomExportbankadd).
CREATE TABLE setupfirmribbon (ribboname VARCHAR(60), ribbontag VARCHAR(20));
CREATE TABLE setuplastno (seriescode VARCHAR(10), seriestag VARCHAR(10), userimportfilesid NUMBER(12));
CREATE TABLE setupexchange (firmnumber VARCHAR(10), accountcode VARCHAR(30), exchangecode VARCHAR(10), balancematch NUMBER(1));
CREATE TABLE control (p_datetime DATE);
CREATE TABLE rawyesbank (firmnumber VARCHAR(10), financialyear VARCHAR(9), seriescode VARCHAR(10), seriestag VARCHAR(10), lastnumber NUMBER(12),
  modulecode VARCHAR(10), customerrefno VARCHAR(30), shortdate DATE, billdate DATE, amount NUMBER(18,2), partycode VARCHAR(20),
  narrationline1 VARCHAR(100), narrationline2 VARCHAR(100), narrationline3 VARCHAR(100), narrationline4 VARCHAR(100), cashbankcode VARCHAR(20),
  vouchertypecode VARCHAR(10), exchangecode VARCHAR(10), vouchernumber VARCHAR(30));
CREATE SEQUENCE seq_imexportmasterid;
CREATE TABLE expressexportmaster (imexmasterid NUMBER(12), modulecode VARCHAR(10), firmnumber VARCHAR(10), taxexchangecode VARCHAR(10),
  financialyear VARCHAR(9), seriescode VARCHAR(10), seriestag VARCHAR(10), importeddate DATE, exmasterdetail DATE, amount NUMBER(18,2),
  partycode VARCHAR(20), narrationline1 VARCHAR(100), narrationline2 VARCHAR(100), narrationline3 VARCHAR(100), narrationline4 VARCHAR(100),
  cashbankcode VARCHAR(20), vouchertypecode VARCHAR(10), exchangecode VARCHAR(10), vouchernumber VARCHAR(30), shortdate DATE, bankdate DATE,
  valuedate DATE, enterdate DATE, checktime DATE, voucherdate DATE, chequedate DATE, verifyedtype VARCHAR(1), enterby VARCHAR(20), uploadrate NUMBER(12,4),
  editlock VARCHAR(1), restrictedit VARCHAR(1), checkuser VARCHAR(20), checkstatus NUMBER(1), taxdeductedfalg NUMBER(1), taxdeductedamt NUMBER(18,2),
  enabletax NUMBER(1), enablededuction NUMBER(1), acquisitioncost NUMBER(18,2), taxcategoryid NUMBER(6), capitalcategoryid NUMBER(6),
  taxapplicablerate NUMBER(12,4), taxapplicableratecondition NUMBER(6), gstpsrefcode VARCHAR(20));
CREATE TABLE cashbanktran (cbcode VARCHAR(10), yearmonth VARCHAR(9), series VARCHAR(10), slcd VARCHAR(20), voucherno VARCHAR(30), vchrdate DATE,
  bankcode VARCHAR(20), paymode VARCHAR(10), checkno VARCHAR(20), checkdate DATE, narration1 VARCHAR(100), iebrcode VARCHAR(10), amount NUMBER(18,2));
CREATE TABLE cashbank (narration VARCHAR(200), chequeno VARCHAR(100), chequeno2 VARCHAR(20), enteredby VARCHAR(20), cancelled VARCHAR(1));
CREATE TABLE seracct (series VARCHAR(10), slcd VARCHAR(20), yearmonth VARCHAR(9), seracct_code VARCHAR(20), partycode VARCHAR(20));
CREATE TABLE firm_bankimport (firm_code VARCHAR(10), bankdate DATE, voucherno VARCHAR(30), status NUMBER(1), series VARCHAR(10), yearmonth VARCHAR(9));
CREATE TABLE shardat (firm_code VARCHAR(10), series VARCHAR(10), yearmonth VARCHAR(9), series_code VARCHAR(10), series_tag VARCHAR(10), serno NUMBER(12));
CREATE TABLE seriessetup (firm_code VARCHAR(10), voucherno VARCHAR(30), exchange_code VARCHAR(10), series_type NUMBER(2));
CREATE TABLE seriessetup_hdr (firm_code VARCHAR(10), voucherno VARCHAR(30), fncalyr VARCHAR(10));

-- The ledger system's client parameters and their log, reached over the database link "ledger"
-- (dalvezo.AtombankImporter.Clientmarkdormantsave).
CREATE TABLE ledger.boparam2 (tableid VARCHAR(20), acno VARCHAR(20), pr_yn VARCHAR(1), date8 DATE, date9 DATE, num2 NUMBER(5), umess1 VARCHAR(60),
  pr_status VARCHAR(100));
CREATE TABLE ledger.boparamlog2 (xntype VARCHAR(10), drcr VARCHAR(1), refno VARCHAR(20), acno VARCHAR(20), qty NUMBER(12), xnvalue NUMBER(18,2),
  date3 DATE, institutionid NUMBER(10), sequenceno NUMBER(10), opstatus NUMBER(5), entby VARCHAR(20), entdt DATE, entat VARCHAR(10), lstby VARCHAR(20),
  lstdt DATE, lstat VARCHAR(10), datetimestamp TIMESTAMP(6), header3 VARCHAR(60), narration VARCHAR(200));

-- Outsourced static summaries of the commodity segments, one table a segment
-- (dalvezo.AtombankImporter.Commodity_Outsourcestaticsummary_newformat).
CREATE TABLE tempnse02 (firmnumber VARCHAR(10), branchcode VARCHAR(20), bcode VARCHAR(20), slcode VARCHAR(60), scategory VARCHAR(60),
  stype VARCHAR(60), saccountname VARCHAR(60), scode VARCHAR(60), secode VARCHAR(60), srn VARCHAR(60), trndate DATE, voucherno VARCHAR(60),
  dbalance NUMBER(18,2), drefamt NUMBER(18,2), dpayment NUMBER(18,2), dreceipt NUMBER(18,2), cbalance NUMBER(18,2), drancode VARCHAR(60),
  dseccode VARCHAR(60), snarration VARCHAR(60), sbillnum VARCHAR(60), sbillref VARCHAR(60), dbpdepriod VARCHAR(60), dbpdipaise VARCHAR(60),
  sscrolldate DATE, etransdate DATE, bpaymenttype VARCHAR(60), scheqno VARCHAR(60), schqdate DATE, bcashyn VARCHAR(60), smatyn VARCHAR(60),
  bisdelyn VARCHAR(60), dtpymntrcvd DATE, dcalcpymnt NUMBER(18,2), smarkettrn VARCHAR(60), scredits NUMBER(18,2), sdebits NUMBER(18,2),
  slprovdate DATE, slrecepitdate DATE, ilocalrecepit VARCHAR(60), ssettdate DATE, ddepsysnum VARCHAR(60), ncurval NUMBER(18,2),
  dncurval NUMBER(18,2), ssubbroker VARCHAR(60), scentcode VARCHAR(60), ntotalcontr NUMBER(18,2), fromportfolio VARCHAR(60),
  toportfolio VARCHAR(60), debtorsvalue NUMBER(18,2), dbcostvalue NUMBER(18,2), folio VARCHAR(60), deleteentry VARCHAR(60),
  assettype VARCHAR(60), cur_prs NUMBER(18,2));
CREATE TABLE tempbse01 LIKE tempnse02;
CREATE TABLE tempfo102 LIKE tempnse02;
-- The branch tree that a sub-HO login's filters read.
CREATE TABLE tblbranchmaster (branchcode VARCHAR(20), parentbranchcode VARCHAR(20), reportingheadbranchcode VARCHAR(20), branchtype VARCHAR(10));

-- Intermediaries, their sub-branches and activity, their relationships and rebate groups
-- (dalvezo.AtombankImporter.Outsourcestaticsummarynewformat).
CREATE TABLE admh (firm_number VARCHAR(10), maint_code NUMBER(12), pro_maint_code NUMBER(12), rebate_model VARCHAR(20), name VARCHAR(60),
  arn_num VARCHAR(20), firm_maint_code NUMBER(12), super_maint_code NUMBER(12), team_leader VARCHAR(20), introducer VARCHAR(20),
  sdb_access NUMBER(1), sdb_maint_code VARCHAR(20), del_yn VARCHAR(1), del_eff_dt DATE, super_mode_setup_yn VARCHAR(1));
CREATE TABLE admsh (firm_number VARCHAR(10), maint_code VARCHAR(20));
CREATE TABLE pact (firm_number VARCHAR(10), maint_code VARCHAR(20), ft_dt DATE, act_code NUMBER(6));
CREATE TABLE mccd (firm_number VARCHAR(10), maint_code NUMBER(12), relationship_id NUMBER(12), status_yn VARCHAR(1), eff_dt_from DATE, eff_dt_to DATE);
CREATE TABLE fitcrh (ir_firm_num VARCHAR(10), ir_maint_code VARCHAR(20), ir_super VARCHAR(1), firm_maint_code NUMBER(12), relationship_id NUMBER(12),
  rebate_model VARCHAR(20), grp_name VARCHAR(60), firm_arn_num VARCHAR(20), del_yn VARCHAR(1), del_eff_dt DATE, rel_eff_dt_from DATE, rel_eff_dt_to DATE);
CREATE TABLE fitcrh_super (ir_firm_num VARCHAR(10), firm_maint_code NUMBER(12), relationship_id NUMBER(12), rebate_model VARCHAR(20), grp_name VARCHAR(60),
  firm_arn_num VARCHAR(20), is_overcome_frm_yn VARCHAR(1), del_yn VARCHAR(1), del_eff_dt DATE, rel_eff_dt_from DATE, rel_eff_dt_to DATE);

-- Electronic funds transfers waiting to be sent (Sydalia.utinew.ExportSCSIBank).
CREATE TABLE globaleftout (recid NUMBER(12), recv_actnbr VARCHAR(30), recv_proc VARCHAR(20), sndr_chkaba VARCHAR(20), sndr_chkacctno VARCHAR(30),
  misc_1 VARCHAR(10), recnr VARCHAR(10), recn VARCHAR(1), processed VARCHAR(1), sent VARCHAR(1));

-- The warehouse's waves, packages and mobile orders (Sydalia.utinew.getWmsdpdetails, getWmsbankdetails, get2or3inonedetails).
CREATE TABLE wm_arwave (firm VARCHAR(10), wavenumber VARCHAR(20), wiptype VARCHAR(2));
CREATE TABLE wm_arwavedtl (wavenumber VARCHAR(20), billnumber VARCHAR(20), lineno NUMBER(6), package_nbr VARCHAR(20), package_name VARCHAR(40),
  appinvbasisaddtlwh VARCHAR(1), qtyship NUMBER(12), shortpackages NUMBER(12), status VARCHAR(20), type VARCHAR(2), wiptype VARCHAR(2));
CREATE TABLE wm_packageinv (firm VARCHAR(10), package_nbr VARCHAR(20));
CREATE TABLE lmobulk (supplier VARCHAR(20), tranno VARCHAR(20), tranlineno NUMBER(6), facility VARCHAR(20));
CREATE TABLE lmqtyratioview (componentfirm VARCHAR(20), itemstyle VARCHAR(20), facility VARCHAR(20), unitmeasqty NUMBER(12));
CREATE TABLE package_group_hot_list_view (tranno VARCHAR(20), package_group VARCHAR(20));
CREATE TABLE asn_header_view (tranno VARCHAR(20), partner VARCHAR(10));
CREATE TABLE mobileorderhdr_view (billnumber VARCHAR(20), status VARCHAR(20));
CREATE TABLE mobileorder_view (billnumber VARCHAR(20), frightlinetype VARCHAR(10), opentask NUMBER(6), heldtask NUMBER(6), inwork NUMBER(6),
  countpicknpack NUMBER(6), countqcpack NUMBER(6), countgspack NUMBER(6), tasksassigned NUMBER(6), councytaskdone NUMBER(6));

-- The global position imported for each firm (Sydalia.utinew.Globalposaddition); an import is batch 10.
CREATE TABLE tglobalxml (firmnumber VARCHAR(10), companyid VARCHAR(10), batchid VARCHAR(10) DEFAULT '10', globalxmlid VARCHAR(10), globalxmlvalueid VARCHAR(10),
  globalxmlvaluename VARCHAR(40), globalxmlkey VARCHAR(20), globalxmlvalue VARCHAR(40), reportdate NUMBER(8), stciamt1 NUMBER(18,2), stciamt2 NUMBER(18,2),
  stciamt3 NUMBER(18,2), stciamt4 NUMBER(18,2), stciamt5 NUMBER(18,2), stciamt6 NUMBER(18,2), stciamt7 NUMBER(18,2), stciamt8 NUMBER(18,2),
  stciamt9 NUMBER(18,2), stciamt10 NUMBER(18,2), stciamt11 NUMBER(18,2), stcichar1 VARCHAR(10), stcichar2 VARCHAR(10), stcichar3 VARCHAR(20), utiname VARCHAR(20));

-- Series items and their expiry (Sydalia.utinew.UpfrontSaveExpirydate).
CREATE TABLE pmitem (firm VARCHAR(10), accmpl VARCHAR(10), endda DATE);

-- Employees, their rates of pay and payroll runs, with the staging of a pay file (quavalor.dalderia.Payrequestreinitialize).
CREATE TABLE dalderia_emp_pay_update_stg (employeeno VARCHAR(10), rateofpay NUMBER(14,2));
CREATE TABLE employee (firmno VARCHAR(10), financialyear NUMBER(4), employeekey NUMBER(10), employeeno VARCHAR(10), surname VARCHAR(40), firstname VARCHAR(40),
  frequency VARCHAR(10));
CREATE TABLE rateofpay (firmno VARCHAR(10), employeekey NUMBER(10), effectivedate DATE, rateofpay NUMBER(14,2));
CREATE TABLE payrollprocess (employeekey NUMBER(10), period VARCHAR(10), amount NUMBER(14,2));

-- Series, journal entries, the chart of accounts and voucher numbering (quavalor.dalderia.UpdateReverseBankentries).
CREATE TABLE seriesmaster (firmnumber VARCHAR(10), financialyear VARCHAR(9), seriescode VARCHAR(10), description VARCHAR(60), currentyear VARCHAR(4),
  currentmonth VARCHAR(2), customeraccount VARCHAR(20));
CREATE TABLE journalentries (firmnumber VARCHAR(10), financialyear VARCHAR(9), accountcode VARCHAR(20), voucherno VARCHAR(20), voucherdate DATE,
  cash_debit NUMBER(18,2), cash_credit NUMBER(18,2), vouchertype VARCHAR(4), authenticate NUMBER(1), slno NUMBER(6));
CREATE TABLE acchartmaster (firmnumber VARCHAR(10), financialyear VARCHAR(9), accountcode VARCHAR(20), accountname VARCHAR(100), accounttype VARCHAR(10));
CREATE TABLE voucherserieshistory (firmnumber VARCHAR(10), financialyear VARCHAR(9), vouchertype VARCHAR(10), serialno NUMBER(10));

-- Ledger transactions, their allocations and references, ledgers and users (dalbedor.Entireexport).
CREATE TABLE mfintrans (mf_firmnumber VARCHAR(10), mf_finyear NUMBER(4), mf_intransnumber NUMBER(12), mf_intransrefnumber NUMBER(12), mf_vouchernumber VARCHAR(30),
  mf_voucherdate DATE, mf_effectledger VARCHAR(20), mf_effectcostcenter VARCHAR(20), mf_voucherref VARCHAR(30), mf_chequenumber VARCHAR(20), mf_chequedate DATE,
  mf_narration VARCHAR(200));
CREATE TABLE mfintransalloc (ma_firmnumber VARCHAR(10), ma_finyear NUMBER(4), ma_intransnumber NUMBER(12), ma_type VARCHAR(4), ma_amount NUMBER(18,2),
  ma_gst_amount NUMBER(18,2));
CREATE TABLE mfintransrec (mr_firmnumber VARCHAR(10), mr_finyear NUMBER(4), mr_intransrefnumber NUMBER(12), ma_intransrefnumber NUMBER(12), ma_specific NUMBER(12),
  mr_ledgernumber NUMBER(12), mr_ledgershortname VARCHAR(60), mr_costcenternumber NUMBER(12), mr_costcentershortname VARCHAR(60), mr_effectledgernumber NUMBER(12),
  mr_effectledgershortname VARCHAR(60), mr_effectcostcenternumber NUMBER(12), mr_effectcostcentershortname VARCHAR(60));
CREATE TABLE mledger (mr_firmnumber VARCHAR(10), mr_finyear NUMBER(4), mr_ledgernumber NUMBER(12), ma_specific NUMBER(1), ma_userid VARCHAR(20));
CREATE TABLE mastersetup (ma_userid VARCHAR(20), se_name VARCHAR(60));
CREATE TABLE mcustomerref (se_tablename VARCHAR(30), se_formid NUMBER(6), ref_reference_id VARCHAR(30), vr_columnname VARCHAR(30), vr_description VARCHAR(200));
CREATE TABLE emp_payroll_process (order_transnumber NUMBER(12), order_trans_cmpny_code VARCHAR(10), order_finyear NUMBER(4), order_trans_status NUMBER(2));

-- The risk system's trades of the day (dalvezo.rkreports.RkCapitalMtm), in its schema ITRK, with the codes that a
-- login's filter reads.
CREATE TABLE itrk.a53_our_trade_mvc (client_id VARCHAR(20), branch_code VARCHAR(20), contract_date DATE, time_stamp DATETIME, buy_sell VARCHAR(1),
  vwap_rate NUMBER(18,4), a2_declaration_type VARCHAR(1), dealer_code VARCHAR(20), family_code VARCHAR(20), introducer_code VARCHAR(20),
  teamleader_code VARCHAR(20), relationship_code VARCHAR(20));

-- The risk system's daily turnover by client, its trade files, trading accounts and broker clients
-- (dalvezo.rkreports.RkDealerClientTurn), in its schemas RKEXCHANGE, RKNET and RKNET8.
CREATE TABLE rkexchange.report_daily_brokerage_turnover (company_name VARCHAR(20), segment VARCHAR(10), a5_our_or_branch VARCHAR(10),
  clearing_house VARCHAR(10), a2_participant_type VARCHAR(10), client_id VARCHAR(20), part VARCHAR(10), file_id NUMBER(10), turnover_in_lacs VARCHAR(20),
  no_of_trades VARCHAR(20), approx_value_in_lacs VARCHAR(20), brokerage VARCHAR(20), trade_date DATE, branch_code VARCHAR(20), dealer_code VARCHAR(20),
  family_code VARCHAR(20), introducer_code VARCHAR(20), teamleader_code VARCHAR(20), relationship_code VARCHAR(20));
CREATE TABLE rknet.trade_files (filename VARCHAR(60), create_date DATE);
CREATE TABLE rknet8.trading_account (trading_id VARCHAR(20), branch_code VARCHAR(20), active VARCHAR(1));
CREATE TABLE rknet8.broker_client (client_id VARCHAR(20), action_summary VARCHAR(1));
