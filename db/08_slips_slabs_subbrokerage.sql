-- DP slips issued to beneficiaries, P/L sharing slabs and sub-brokerage setups.

-- Slip types: 1 combined instruction ... 13 remat request; status: 0 in use, 1 used, 3 cancelled.
create table trans_dpslipsusage (
    DpSlipsUsage_ID serial primary key,
    dpslipsusage_dpid varchar(20),
    dpslipsusage_benid varchar(20),
    dpslipsusage_sliptype int,
    dpslipsusage_slipnumber bigint,
    dpslipsusage_status int,
    dpslipsusage_issuedate timestamp,
    dpslipsusage_useddate timestamp,
    dpslipsusage_remarks varchar(200),
    dpslipsusage_reason varchar(200)
);

-- Slabs of a sharing code: type P (profit) or L (loss), an amount range and its rate.
create table Master_PLSlab (
    PLSlab_ID serial primary key,
    PLSlab_Code varchar(10),
    PLSlab_Type varchar(1),
    PLSlab_AmountFrom numeric(18, 2),
    PLSlab_AmountTo numeric(18, 2),
    PLSlab_Rate numeric(18, 4)
);

-- A sub-broker's or partner-dealer's brokerage setup for a company's exchange segment (both segment columns hold
-- tbl_master_companyExchange.exch_internalId).
create table config_subbrokeragemain (
    subbrokeragemain_ID serial primary key,
    subbrokeragemain_contactid varchar(10),
    subbrokeragemain_CompanyID varchar(10),
    subbrokeragemain_Segment int,
    subbrokeragemain_SegmentID int,
    subbrokeragemain_DateFrom timestamp,
    subbrokeragemain_DateTo timestamp
);

-- Deletes a sub-brokerage setup; mode 'main' deletes the setup row itself.
create function Sp_SubBrokerage_Delete(subbrokeragemain_id int, mode varchar) returns void language sql as $$
    delete from config_subbrokeragemain c where mode = 'main' and c.subbrokeragemain_ID = Sp_SubBrokerage_Delete.subbrokeragemain_id
$$;

insert into trans_dpslipsusage (dpslipsusage_dpid, dpslipsusage_benid, dpslipsusage_sliptype, dpslipsusage_slipnumber,
    dpslipsusage_status, dpslipsusage_issuedate, dpslipsusage_useddate, dpslipsusage_remarks, dpslipsusage_reason) values
    ('IN301234', '12345678', 8, 1000101, 1, '2026-04-02', '2026-04-10', 'Off market to family', null),
    ('IN301234', '12345678', 8, 1000102, 0, '2026-04-02', null, null, null),
    ('IN301234', '12345678', 7, 2000501, 3, '2026-05-15', null, null, 'Torn slip'),
    ('IN301234', '12345678', 14, 3000001, 2, '2026-06-20', null, null, null),
    ('IN301234', '87654321', 1, 4000001, 0, '2026-04-02', null, null, null);

insert into Master_PLSlab (PLSlab_Code, PLSlab_Type, PLSlab_AmountFrom, PLSlab_AmountTo, PLSlab_Rate) values
    ('STD', 'P', 0, 100000, 10), ('STD', 'P', 100000.01, 500000, 15), ('STD', 'L', 0, 100000, 5),
    ('HNI', 'P', 0, 1000000, 20);

insert into config_subbrokeragemain (subbrokeragemain_contactid, subbrokeragemain_CompanyID, subbrokeragemain_Segment,
    subbrokeragemain_SegmentID, subbrokeragemain_DateFrom, subbrokeragemain_DateTo) values
    ('SB00000001', 'COR0000001', 1, 1, '2026-04-01', '2027-03-31'),
    ('SB00000001', 'COR0000001', 2, 2, '2026-04-01', null),
    ('PD00000001', 'COR0000001', 1, 1, '2026-06-01', null);
