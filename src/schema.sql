-- The product's own tables, views, sequences and procedures that the jobs read, in their plainest
-- form, one database for each Oracle schema.
USE valtalix;

-- Settlement rows of each client and firm, with the posted invoice of each settlement.
CREATE TABLE client_sett_mst (loginname VARCHAR(10), partycode VARCHAR(20), trx_type VARCHAR(2), sett_no VARCHAR(20), sett_type VARCHAR(20),
  invstamp VARCHAR(1), invpostdt VARCHAR(30));
