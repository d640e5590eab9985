-- The masters that several pages and the start page share: users and their page grants, companies, segments,
-- exchanges, contacts, products, currencies, settlements, banks, charge groups and the global settings.

create table tbl_master_user (
    user_id serial primary key,
    user_loginId varchar(50) unique not null,
    user_password varchar(50) not null,
    user_name varchar(100),
    user_group int not null,
    user_company varchar(10),
    user_segmentid int,             -- the company's exchange segment (tbl_master_companyExchange.exch_internalId)
    user_lastsegment int,           -- tbl_master_segment.seg_id
    user_exchangesegmentid int,     -- the exchange segment of settlements and products
    user_finyear varchar(9),
    user_currencyid int,
    user_settno varchar(8),         -- settlement number (7) and type (1)
    user_branchhierarchy varchar(200)
);

-- Which pages (file names) each user group may open.
create table tbl_trans_pageaccess (
    pga_group int not null,
    pga_page varchar(100) not null
);

create table tbl_master_company (cmp_internalId varchar(10) primary key, cmp_Name varchar(100));
create table tbl_master_segment (seg_id int primary key, seg_name varchar(50));
create table tbl_master_exchange (exh_cntId varchar(10) primary key, exh_shortName varchar(20));
create table tbl_master_companyExchange (
    exch_internalId int primary key,
    exch_compId varchar(10),
    exch_exchId varchar(10),
    exch_segmentId varchar(10)
);
create table tbl_master_companyDp (dp_companyId varchar(10), dp_dpid varchar(20));
create table tbl_master_branch (branch_id int primary key, branch_description varchar(100));

-- Contacts: clients (CL...), sub-brokers (SB...), partner-dealers (PD...), other contacts.
create table tbl_master_contact (
    cnt_internalId varchar(10) primary key,
    cnt_firstName varchar(50),
    cnt_middleName varchar(50),
    cnt_lastName varchar(50),
    cnt_shortName varchar(20),
    cnt_branchid int
);

create table Master_Currency (Currency_ID int primary key, Currency_Name varchar(50), Currency_AlphaCode varchar(5));
create table Master_Products (
    Products_ID serial primary key,
    Products_Name varchar(100),
    Products_ShortName varchar(50),
    Products_Type varchar(2),       -- A: an underlying asset
    Products_ExchangeSegmentID int,
    Products_ISIN varchar(12)
);
create table Master_Settlements (
    settlements_Number varchar(7),
    settlements_TypeSuffix varchar(1),
    settlements_StartDateTime timestamp,
    settlements_exchangesegmentid int,
    Settlements_FinYear varchar(9)
);
create table tbl_master_bank (
    bnk_id serial primary key,
    bnk_bankName varchar(100),
    bnk_branchName varchar(100),
    bnk_micrNo varchar(20)
);
create table Master_ChargeGroup (ChargeGroup_Code varchar(10), ChargeGroup_Name varchar(100), ChargeGroup_Type varchar(2));
create table Config_GlobalSettings (GS_SegmentID int, GS_Key varchar(50), GS_Value int);

-- A global setting of a segment, 0 when it is not set.
create function GetGlobalSettingsValue(segment int, key varchar) returns int language sql as $$
    select coalesce((select GS_Value from Config_GlobalSettings where GS_SegmentID = segment and GS_Key = key), 0)
$$;

insert into tbl_master_company values ('COR0000001', 'Demo Securities Ltd');
insert into tbl_master_segment values (1, 'NSE-CM'), (2, 'NSE-FO'), (3, 'NSE-CDX'), (4, 'BSE-CM'), (9, 'NSDL'), (10, 'CDSL');
insert into tbl_master_exchange values ('EXN0000002', 'NSE'), ('EXB0000001', 'BSE');
insert into tbl_master_companyExchange values
    (1, 'COR0000001', 'EXN0000002', 'CM'), (2, 'COR0000001', 'EXN0000002', 'FO'), (4, 'COR0000001', 'EXB0000001', 'CM');
insert into tbl_master_branch values (1, 'Head Office'), (2, 'City Branch');
insert into tbl_master_contact values
    ('CL00000001', 'Asha', null, 'Rao', 'ASHA', 1),
    ('CL00000002', 'Vikram', 'K', 'Shah', 'VIKRAM', 2),
    ('SB00000001', 'Sunil', null, 'Mehta', 'SUNIL', 1),
    ('PD00000001', 'Priya', null, 'Nair', 'PRIYA', 1);
insert into Master_Currency values (1, 'Indian Rupee', 'INR'), (2, 'US Dollar', 'USD'), (3, 'Euro', 'EUR');
insert into Master_Products (Products_Name, Products_ShortName, Products_Type, Products_ExchangeSegmentID, Products_ISIN) values
    ('Reliance Industries', 'RELIANCE', 'A', 1, 'INE002A01018'),
    ('Infosys', 'INFY', 'A', 1, 'INE009A01021');
insert into Master_Settlements values ('2026001', 'N', '2026-12-01', 1, '2026-2027'), ('2026002', 'N', '2026-12-02', 1, '2026-2027');
insert into tbl_master_bank (bnk_bankName, bnk_branchName, bnk_micrNo) values
    ('State Bank', 'Fort', '400002001'), ('City Bank', 'Andheri', '400037002');
insert into Master_ChargeGroup values ('CG01', 'Retail', '2'), ('CG02', 'Institutional', '2');

insert into tbl_master_user (user_loginId, user_password, user_name, user_group, user_company, user_segmentid, user_lastsegment,
    user_exchangesegmentid, user_finyear, user_currencyid, user_settno, user_branchhierarchy) values
    ('admin', 'admin', 'Administrator', 1, 'COR0000001', 1, 1, 1, '2026-2027', 1, '2026001N', '1,2'),
    ('clerk', 'clerk', 'Clerk', 2, 'COR0000001', 1, 1, 1, '2026-2027', 1, '2026001N', '1');

insert into tbl_trans_pageaccess
    select 1, p from unnest(array['DividendRates.aspx', 'FXCPRatePopup.aspx', 'management_vat.aspx', 'tax.aspx',
        'BankDetails.aspx', '_32_904_SearchProductBy_RBI.aspx', 'frmPL_SharingSlab.aspx', 'subbrkgsetup1.aspx',
        'management_frm_MissingImportDate_Cdsl.aspx', 'PositionFileGreek.aspx', 'PoolToPoolTransfer.aspx',
        'frmImportContractsNCDEX.aspx', 'frm_uploadIINXContracts.aspx', 'frm_ACEContracts.aspx', 'frame_MCXSX.aspx',
        'frm_MCXClosingRates.aspx', 'frmScriptIsinZALVITRO.aspx', 'management_Import_NSDLMarginPledge.aspx',
        'frm_INUXClosingRates.aspx', 'Import_FCStoneMargin.aspx', 'Import_Custom_CashBank.aspx']) p;
insert into tbl_trans_pageaccess values (2, 'DividendRates.aspx');
