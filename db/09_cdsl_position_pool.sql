-- CDSL import dates, client groups, FO positions and the position files made of them, DP accounts, their
-- delivery transactions (pool-to-pool transfers) and the holdings these give.

-- What the CDSL imports loaded, by the date the data is for: transactions, holdings and DP (ISIN) prices.
create table Trans_CdslTransaction (CdslTransaction_Date date, CdslTransaction_BenAccountNo varchar(16), CdslTransaction_ISIN varchar(12), CdslTransaction_Quantity numeric(18, 3));
create table Trans_CdslHolding (CdslHolding_Date date, CdslHolding_BenAccountNo varchar(16), CdslHolding_ISIN varchar(12), CdslHolding_Quantity numeric(18, 3));
create table Trans_DpPrice (DpPrice_Date date, DpPrice_ISIN varchar(12), DpPrice_Price numeric(18, 4));

-- The dates from startDate to endDate that have no CDSL transactions, no CDSL holdings, no DP prices:
-- three result sets, each one MissingDate (dd-Mon-yyyy) a row.
create function Fetch_MissingImportDates_Cdsl(startDate date, endDate date) returns setof refcursor language plpgsql as $$
declare t refcursor; h refcursor; p refcursor;
begin
    open t for select to_char(d, 'DD-Mon-YYYY') as MissingDate from generate_series(startDate, endDate, interval '1 day') d
        where not exists (select 1 from Trans_CdslTransaction where CdslTransaction_Date = d) order by d;
    open h for select to_char(d, 'DD-Mon-YYYY') as MissingDate from generate_series(startDate, endDate, interval '1 day') d
        where not exists (select 1 from Trans_CdslHolding where CdslHolding_Date = d) order by d;
    open p for select to_char(d, 'DD-Mon-YYYY') as MissingDate from generate_series(startDate, endDate, interval '1 day') d
        where not exists (select 1 from Trans_DpPrice where DpPrice_Date = d) order by d;
    return next t;
    return next h;
    return next p;
end $$;

-- Client groups of a type (family, dealer, ...) and their members.
create table tbl_master_groupmaster (gpm_id serial primary key, gpm_Description varchar(100), gpm_Type varchar(50));
create table tbl_trans_group (grp_id serial primary key, grp_contactId varchar(10), grp_groupMaster int);

-- Open FO positions of clients at the end of a day.
create table Trans_FoPosition (
    FoPosition_Date date,
    FoPosition_CompanyID varchar(10),
    FoPosition_SegmentID int,
    FoPosition_ClientID varchar(10),
    FoPosition_Instrument varchar(10),
    FoPosition_Symbol varchar(20),
    FoPosition_Expiry date,
    FoPosition_Strike numeric(18, 2),
    FoPosition_OptionType varchar(2),
    FoPosition_NetQty numeric(18, 0),
    FoPosition_Price numeric(18, 4)
);

-- The files exported, each with its batch number.
create table Trans_ExportFiles (
    ExportFiles_ID serial primary key,
    ExportFiles_SegID int,
    ExportFiles_Type varchar(50),
    ExportFiles_Name varchar(100),
    ExportFiles_User int,
    ExportFiles_BatchNumber int,
    ExportFiles_Path varchar(200),
    ExportFiles_CreateDateTime timestamp default localtimestamp(0)
);

-- The FO position file of a date: first the file name (GREEK_yyyymmdd_batch) and its batch number (one more than the
-- files of that date already made in the segment), then the open positions (net quantity not 0) of the company's
-- segment at that date of the clients in ClientsID ('id','id',... as the page lists them). MasterSegment is not needed.
create function ExportPosition_GREEK(date date, segment int, companyid varchar, MasterSegment varchar, ClientsID text)
returns setof refcursor language plpgsql as $$
declare f refcursor; r refcursor; batch int;
begin
    select count(*) + 1 into batch from Trans_ExportFiles
        where ExportFiles_SegID = segment and ExportFiles_Name like 'GREEK\_' || to_char($1, 'YYYYMMDD') || '\_%';
    open f for select 'GREEK_' || to_char($1, 'YYYYMMDD') || '_' || batch as filename1, batch as rowno;
    open r for select FoPosition_ClientID, FoPosition_Instrument, FoPosition_Symbol, to_char(FoPosition_Expiry, 'DD-Mon-YYYY'),
            FoPosition_Strike, FoPosition_OptionType, FoPosition_NetQty, FoPosition_Price
        from Trans_FoPosition where FoPosition_Date = $1 and FoPosition_SegmentID = segment and FoPosition_CompanyID = companyid
            and FoPosition_NetQty <> 0 and FoPosition_ClientID = any(string_to_array(replace(ClientsID, '''', ''), ','))
        order by 1, 3, 4, 5, 6;
    return next f;
    return next r;
end $$;

-- Records a file made for a segment.
create function sp_Insert_ExportFiles(segid int, file_type varchar, file_name varchar, userid int, batch_number int, file_path varchar)
returns void language sql as $$
    insert into Trans_ExportFiles (ExportFiles_SegID, ExportFiles_Type, ExportFiles_Name, ExportFiles_User, ExportFiles_BatchNumber, ExportFiles_Path)
    values (segid, file_type, file_name, userid, batch_number, file_path)
$$;

-- The company's DP accounts: pool, pay-in and pay-out accounts of an exchange segment, and the system account (segment 0).
create table Master_DpAccounts (
    DPAccounts_ID serial primary key,
    DPAccounts_ShortName varchar(50),
    DPAccounts_AccountType varchar(20),   -- [POOL], [PLPAYIN], [PLPAYOUT], [SYSTM]
    DPAccounts_CompanyID varchar(10),
    DPAccounts_ExchangeSegmentID int,     -- tbl_master_companyExchange.exch_internalId
    DPAccounts_DPID varchar(20),
    DPAccounts_ClientID varchar(20),
    DPAccounts_CMBPID varchar(20),
    DPAccounts_IsClosed varchar(1)        -- C: closed
);

-- The DP accounts that Criteria (a where clause the page gives) picks: ShortName, and ID as
-- account id~DP id~client id~account type~CM BP id~exchange segment.
create function Fetch_AccountName(Criteria text) returns table (ShortName varchar, ID text) language plpgsql as $$
begin
    return query execute 'select DPAccounts_ShortName, concat(DPAccounts_ID, ''~'', DPAccounts_DPID, ''~'', DPAccounts_ClientID, ''~'', '
        || 'DPAccounts_AccountType, ''~'', DPAccounts_CMBPID, ''~'', DPAccounts_ExchangeSegmentID) from Master_DpAccounts '
        || Criteria || ' order by 1';
end $$;

-- Delivery transactions: each moves Quantity of a client's product from a DP account and settlement (S) to a DP account
-- and settlement (T). Type/TransferType: PI/NR pay-in, IA/PP pool to pool, XE/NR a leg through the system account.
create table Trans_DematTransactions (
    DT_ID serial primary key,
    DT_Type varchar(2),
    DT_TransferType varchar(2),
    DT_ClientID varchar(10),
    DT_ProductID int,
    DT_ISIN varchar(12),
    DT_SettNoS varchar(7),
    DT_SettTypeS varchar(1),
    DT_SourceSegmentID int,
    DT_OwnAcS int,
    DT_SourceDpId varchar(20),
    DT_SourceClientId varchar(20),
    DT_SourceCMBPId varchar(20),
    DT_SettNoT varchar(7),
    DT_SettTypeT varchar(1),
    DT_SegmentID int,
    DT_OwnAcT int,
    DT_TargetDpId varchar(20),
    DT_TargetClientId varchar(20),
    DT_TargetCMBPId varchar(20),
    DT_Quantity numeric(18, 0),
    DT_TransferDate date,
    DT_Remarks varchar(200),
    DT_FinYear varchar(9),
    DT_CompanyID varchar(10),
    DT_CreateUser int,
    DT_CreateDateTime timestamp default localtimestamp(0)
);

-- Delivery processing; Type PP (pool to pool): the holdings of the pool account Scrip (its ~-joined ID) at the
-- settlement Client (number and type), by client and product, with the quantity gone out, the stock (in less out) and
-- the quantity to transfer (the stock), and the product of the same ISIN in the segment of the target settlement GrpId
-- (of the year Finyear). The other parameters are not needed for PP.
create function Report_DeliveryProcessing(Finyear varchar, CompanyID varchar, SegmentID varchar, PayoutDate varchar,
    Client varchar, Scrip varchar, GrpId varchar, GrpType varchar, branchhiearchy varchar, Type varchar, ReleaseAcDetails varchar)
returns table (ClientID varchar, ClientName text, SourceProductID int, ProductName varchar, ISIN varchar, TargetProductID int,
    OutQty numeric, TransferQty numeric, StockQty numeric) language sql as $$
    with m as (
        select DT_ClientID c, DT_ProductID p, DT_ISIN i, DT_Quantity q, 0 o from Trans_DematTransactions
            where DT_OwnAcT = split_part(Scrip, '~', 1)::int and DT_SettNoT || DT_SettTypeT = Client
        union all
        select DT_ClientID, DT_ProductID, DT_ISIN, -DT_Quantity, DT_Quantity from Trans_DematTransactions
            where DT_OwnAcS = split_part(Scrip, '~', 1)::int and DT_SettNoS || DT_SettTypeS = Client)
    select m.c, max(cnt_firstName || ' ' || cnt_lastName), m.p, max(Products_ShortName), m.i,
        coalesce((select Products_ID from Master_Products where Products_ISIN = m.i and Products_ExchangeSegmentID =
            (select settlements_exchangesegmentid from Master_Settlements
                where settlements_Number || settlements_TypeSuffix = GrpId and Settlements_FinYear = Finyear limit 1)
            order by 1 limit 1), m.p),
        sum(m.o), sum(m.q), sum(m.q)
    from m left join tbl_master_contact on cnt_internalId = m.c left join Master_Products on Products_ID = m.p
    where Type = 'PP' group by m.c, m.p, m.i having sum(m.q) > 0 order by 1, 4
$$;

-- Records the transfers in Xml (rows as the page's DataSet writes them: Type, TransferType, Clientid, Productid, Isin,
-- SettNoS, SettTypeS, SourceSegmentid, OwnAcS, SourceDpId, SourceClientId, SourceCMBPId, SettNoT, SettTypeT, Segmentid,
-- OwnAcT, TargetDpId, TargetClientId, TargetCMBPId, Quantity) on the transfer date, so that the holdings move.
create function Process_PoolToPool(Finyear varchar, CompanyID varchar, Createuser int, TransferDate timestamp, Remarks varchar, Xml xml)
returns void language sql as $$
    insert into Trans_DematTransactions (DT_Type, DT_TransferType, DT_ClientID, DT_ProductID, DT_ISIN, DT_SettNoS, DT_SettTypeS,
        DT_SourceSegmentID, DT_OwnAcS, DT_SourceDpId, DT_SourceClientId, DT_SourceCMBPId, DT_SettNoT, DT_SettTypeT, DT_SegmentID,
        DT_OwnAcT, DT_TargetDpId, DT_TargetClientId, DT_TargetCMBPId, DT_Quantity, DT_TransferDate, DT_Remarks, DT_FinYear,
        DT_CompanyID, DT_CreateUser)
    select x.*, TransferDate, Remarks, Finyear, CompanyID, Createuser from xmltable('/*/*' passing Xml columns
        Type varchar path 'Type', TransferType varchar path 'TransferType', Clientid varchar path 'Clientid',
        Productid int path 'Productid', Isin varchar path 'Isin', SettNoS varchar path 'SettNoS', SettTypeS varchar path 'SettTypeS',
        SourceSegmentid int path 'SourceSegmentid', OwnAcS int path 'OwnAcS', SourceDpId varchar path 'SourceDpId',
        SourceClientId varchar path 'SourceClientId', SourceCMBPId varchar path 'SourceCMBPId', SettNoT varchar path 'SettNoT',
        SettTypeT varchar path 'SettTypeT', Segmentid int path 'Segmentid', OwnAcT int path 'OwnAcT', TargetDpId varchar path 'TargetDpId',
        TargetClientId varchar path 'TargetClientId', TargetCMBPId varchar path 'TargetCMBPId', Quantity numeric path 'Quantity') x
$$;

insert into Trans_CdslTransaction values ('2026-12-01', '1201090000000011', 'INE002A01018', 10);
insert into Trans_CdslHolding values ('2026-12-01', '1201090000000011', 'INE002A01018', 110), ('2026-12-02', '1201090000000011', 'INE002A01018', 110);
insert into Trans_DpPrice values ('2026-12-01', 'INE002A01018', 1250.5);

insert into tbl_master_groupmaster (gpm_Description, gpm_Type) values ('Rao family', 'Family'), ('Shah family', 'Family'), ('Desk A', 'Dealer');
insert into tbl_trans_group (grp_contactId, grp_groupMaster) values ('CL00000001', 1), ('CL00000002', 2), ('CL00000002', 3);
insert into Trans_FoPosition values
    ('2026-12-01', 'COR0000001', 1, 'CL00000001', 'FUTIDX', 'NIFTY', '2026-12-31', 0, 'XX', 75, 24500),
    ('2026-12-01', 'COR0000001', 1, 'CL00000002', 'OPTSTK', 'RELIANCE', '2026-12-31', 1300, 'CE', -500, 22.5);

insert into Master_Settlements values ('2026001', 'D', '2026-12-01', 4, '2026-2027');
insert into Master_Products (Products_Name, Products_ShortName, Products_Type, Products_ExchangeSegmentID, Products_ISIN) values
    ('Reliance Industries', 'RELIANCE', 'A', 4, 'INE002A01018'), ('Infosys', 'INFY', 'A', 4, 'INE009A01021');
insert into Master_DpAccounts (DPAccounts_ShortName, DPAccounts_AccountType, DPAccounts_CompanyID, DPAccounts_ExchangeSegmentID,
    DPAccounts_DPID, DPAccounts_ClientID, DPAccounts_CMBPID, DPAccounts_IsClosed) values
    ('NSE Pool', '[POOL]', 'COR0000001', 1, 'IN300100', '10000001', 'IN555001', 'O'),
    ('NSE Pay-in', '[PLPAYIN]', 'COR0000001', 1, 'IN300100', '10000002', 'IN555001', 'O'),
    ('BSE Pool', '[POOL]', 'COR0000001', 4, 'IN300100', '10000003', '1234', 'O'),
    ('System', '[SYSTM]', 'COR0000001', 0, null, null, null, 'O');
insert into Trans_DematTransactions (DT_Type, DT_TransferType, DT_ClientID, DT_ProductID, DT_ISIN, DT_SettNoT, DT_SettTypeT,
    DT_SegmentID, DT_OwnAcT, DT_Quantity, DT_TransferDate, DT_FinYear, DT_CompanyID)
    select 'PI', 'NR', c, Products_ID, Products_ISIN, '2026001', 'N', 1, 1, q, '2026-12-01', '2026-2027', 'COR0000001'
    from (values ('CL00000001', 'RELIANCE', 100), ('CL00000002', 'INFY', 40)) v (c, s, q)
    join Master_Products on Products_ShortName = s and Products_ExchangeSegmentID = 1;
