-- A contact's finance profile and bank accounts (BankDetails). The page writes the amounts as text, '' when empty,
-- and the check boxes as 1/0.

create table tbl_master_contactFinance (
    cfc_id serial primary key,
    cfc_cntId varchar(10) not null,
    cfc_contactType varchar(20),
    cfc_grossAnnualSalary varchar(20),
    cfc_annualTrunover varchar(20),
    cfc_grossProfit varchar(20),
    cfc_PMExpenses varchar(20),
    cfc_PMSaving varchar(20),
    cfc_equity varchar(20),
    cfc_mutalFund varchar(20),
    cfc_bankFD varchar(20),
    cfc_debtsInstument varchar(20),
    cfc_nss varchar(20),
    cfc_lifeInsurance varchar(20),
    cfc_healthInsurance varchar(20),
    cfc_realEstate varchar(20),
    cfc_preciousMetals varchar(20),
    cfc_others varchar(20),
    cfc_hasFundForInvestment boolean not null default false,
    cfc_availableFund varchar(20),
    cfc_investmentHorizen varchar(50),
    cfc_readyToTransferPortFoilo boolean not null default false,
    cfc_portFoilioAmount varchar(20),
    cfc_House boolean not null default false,
    cfc_Vehicle boolean not null default false,
    CreateDate timestamp,
    CreateUser int,
    LastModifyDate timestamp,
    LastModifyUser int
);

-- A contact's bank accounts; cbd_bankCode is the bank's tbl_master_bank.bnk_id.
create table tbl_trans_contactBankDetails (
    cbd_id serial primary key,
    cbd_cntId varchar(10) not null,
    cbd_accountCategory varchar(20) not null,
    cbd_accountType varchar(20) not null,
    cbd_accountNumber varchar(30),
    cbd_bankCode int not null references tbl_master_bank,
    CreateDate timestamp,
    CreateUser int
);
