-- NSDL margin pledge instructions, INUX closing rates, FCStone margins and cash/bank entries, with their imports.
-- Every import file is plain comma-separated text (no quoted fields), dates as YYYY-MM-DD, read by import_rows.

create table Trans_NSDLMarginPledge (
    Pledge_ID serial primary key,
    Pledge_InstructionNo varchar(20),
    Pledge_Date date,
    Pledge_ClientID varchar(20),
    Pledge_ProductID int,
    Pledge_ISIN varchar(12),
    Pledge_Quantity numeric(18, 4),
    Pledge_SegmentID int,
    Pledge_ModifyUser int,
    Pledge_ModifyTime timestamp
);

create table Trans_INUXClosingRates (
    ClosingRate_ID serial primary key,
    ClosingRate_ProductID int,
    ClosingRate_Date date,
    ClosingRate_Rate numeric(18, 4),
    ClosingRate_ModifyUser int,
    ClosingRate_ModifyTime timestamp
);

create table Trans_FCStoneMargin (
    Margin_ID serial primary key,
    Margin_CompanyID varchar(10),
    Margin_SegmentID int,
    Margin_FinYear varchar(9),
    Margin_Date date,
    Margin_Account varchar(20),
    Margin_CashBalance numeric(18, 4),
    Margin_InitialMargin numeric(18, 4),
    Margin_MaintenanceMargin numeric(18, 4),
    Margin_OpenTradeEquity numeric(18, 4),
    Margin_NetLiquidatingValue numeric(18, 4),
    Margin_CreateUser int,
    Margin_CreateTime timestamp
);

-- The company's cash and bank accounts (type B bank, C cash) that cash/bank entries are made in.
create table Master_CashBankAccount (CashBank_Code varchar(30) primary key, CashBank_Name varchar(100), CashBank_Type char(1));

create table Trans_CashBankEntries (
    Entry_ID serial primary key,
    Entry_VoucherNo varchar(30),
    Entry_Date date,
    Entry_BankAccount varchar(30),
    Entry_Account varchar(10),
    Entry_Narration varchar(250),
    Entry_Receipt numeric(24, 2),
    Entry_Payment numeric(24, 2),
    Entry_CompanyID varchar(10),
    Entry_SegmentID int,
    Entry_CurrencyID int,
    Entry_CreateUser int,
    Entry_CreateTime timestamp
);

insert into Master_CashBankAccount values ('BANK01', 'State Bank current account', 'B'), ('CASH01', 'Cash in hand', 'C');

-- Loads NSDL margin pledge instructions. File: a header row, then InstructionNo,PledgeDate,ClientID,ISIN,Quantity.
-- A line whose ISIN no product has is left out; an instruction number loaded before is replaced.
-- Result sets: the message; the lines left out (ISIN, instruction, client).
create function Import_NSDLMarginPledgeInstructions(module varchar, filepath varchar, modifyuser int, segmentid int)
returns setof refcursor language plpgsql as $$
declare msg refcursor; missing refcursor; n int;
begin
    create temp table pledge_file on commit drop as
        select trim(f[1]) no, f[2]::date dt, trim(f[3]) client, trim(f[4]) isin, f[5]::numeric qty,
            (select min(Products_ID) from Master_Products where Products_ISIN = trim(f[4])) product
        from import_rows(filepath) f;
    delete from Trans_NSDLMarginPledge where Pledge_InstructionNo in (select no from pledge_file where product is not null);
    insert into Trans_NSDLMarginPledge (Pledge_InstructionNo, Pledge_Date, Pledge_ClientID, Pledge_ProductID, Pledge_ISIN,
        Pledge_Quantity, Pledge_SegmentID, Pledge_ModifyUser, Pledge_ModifyTime)
        select no, dt, client, product, isin, qty, segmentid, modifyuser, now() from pledge_file where product is not null;
    get diagnostics n = row_count;
    open msg for select n || ' pledge instruction(s) imported' as "Message";
    open missing for select isin as "ISIN", no as "InstructionNo", client as "ClientID" from pledge_file where product is null;
    return next msg;
    return next missing;
end $$;

-- Loads INUX closing rates. File: a header row, then Date,Symbol,ClosingRate; Symbol is a product's short name.
-- A line whose symbol no product has is left out; a rate stored before for the product and date is replaced.
-- Result sets: the message; the lines left out (symbol, date).
create function Import_INUXClosingRates(module varchar, filepath varchar, modifyuser int)
returns setof refcursor language plpgsql as $$
declare msg refcursor; missing refcursor; n int;
begin
    create temp table rate_file on commit drop as
        select f[1]::date dt, trim(f[2]) symbol, f[3]::numeric rate,
            (select min(Products_ID) from Master_Products where Products_ShortName = trim(f[2])) product
        from import_rows(filepath) f;
    delete from Trans_INUXClosingRates using rate_file where ClosingRate_ProductID = product and ClosingRate_Date = dt;
    insert into Trans_INUXClosingRates (ClosingRate_ProductID, ClosingRate_Date, ClosingRate_Rate, ClosingRate_ModifyUser, ClosingRate_ModifyTime)
        select product, dt, rate, modifyuser, now() from rate_file where product is not null;
    get diagnostics n = row_count;
    open msg for select n || ' closing rate(s) imported' as "Message";
    open missing for select symbol as "Symbol", to_char(dt, 'YYYY-MM-DD') as "RateDate" from rate_file where product is null;
    return next msg;
    return next missing;
end $$;

-- Imports (ImportType M) or compares (C) an FCStone margin statement of the company's segment. File: a header row,
-- then Date,Account,CashBalance,InitialMargin,MaintenanceMargin,OpenTradeEquity,NetLiquidatingValue; lines not in
-- this form are skipped. M stores the lines (replacing the account's margins of that date) and returns them: none
-- when no line could be read. C returns each line beside the stored margins of its account and date (0 when none):
-- all lines (Type A) or those that differ (D).
create function Import_FCStoneMargin(filepath varchar, companyid varchar, segmentid int, modifyuser int,
    importtype varchar, type varchar, finyear varchar)
returns setof refcursor language plpgsql as $$
declare result refcursor;
begin
    create temp table margin_file on commit drop as
        select f[1]::date dt, trim(f[2]) account, f[3]::numeric cash, f[4]::numeric initial, f[5]::numeric maint,
            f[6]::numeric ote, f[7]::numeric nlv
        from import_rows(filepath) f
        where array_length(f, 1) = 7 and f[1] ~ '^\d{4}-\d{2}-\d{2}$'
            and array_to_string(f[3:7], ',') ~ '^(-?\d+(\.\d+)?,){4}-?\d+(\.\d+)?$';
    if importtype = 'M' then
        delete from Trans_FCStoneMargin using margin_file where Margin_CompanyID = companyid and Margin_SegmentID = segmentid
            and Margin_Date = dt and Margin_Account = account;
        insert into Trans_FCStoneMargin (Margin_CompanyID, Margin_SegmentID, Margin_FinYear, Margin_Date, Margin_Account,
            Margin_CashBalance, Margin_InitialMargin, Margin_MaintenanceMargin, Margin_OpenTradeEquity,
            Margin_NetLiquidatingValue, Margin_CreateUser, Margin_CreateTime)
            select companyid, segmentid, finyear, dt, account, cash, initial, maint, ote, nlv, modifyuser, now() from margin_file;
        open result for select account as "Account", to_char(dt, 'YYYY-MM-DD') as "MarginDate" from margin_file;
    else
        open result for
            select account as "Account", to_char(dt, 'YYYY-MM-DD') as "MarginDate",
                cash as "FileCashBalance", coalesce(m.Margin_CashBalance, 0) as "StoredCashBalance",
                initial as "FileInitialMargin", coalesce(m.Margin_InitialMargin, 0) as "StoredInitialMargin",
                maint as "FileMaintenanceMargin", coalesce(m.Margin_MaintenanceMargin, 0) as "StoredMaintenanceMargin",
                ote as "FileOpenTradeEquity", coalesce(m.Margin_OpenTradeEquity, 0) as "StoredOpenTradeEquity",
                nlv as "FileNetLiquidatingValue", coalesce(m.Margin_NetLiquidatingValue, 0) as "StoredNetLiquidatingValue"
            from margin_file left join Trans_FCStoneMargin m on m.Margin_CompanyID = companyid
                and m.Margin_SegmentID = segmentid and m.Margin_Date = dt and m.Margin_Account = account
            where type = 'A' or (cash, initial, maint, ote, nlv) is distinct from (coalesce(m.Margin_CashBalance, 0),
                coalesce(m.Margin_InitialMargin, 0), coalesce(m.Margin_MaintenanceMargin, 0),
                coalesce(m.Margin_OpenTradeEquity, 0), coalesce(m.Margin_NetLiquidatingValue, 0))
            order by 1, 2;
    end if;
    return next result;
end $$;

-- Makes (GenType G) or deletes (D) the cash/bank entries of the company's segment that a file lists. File: a header
-- row, then VoucherNo,Date,BankAccount,Account,Narration,Receipt,Payment (empty amounts are 0); BankAccount is a
-- Master_CashBankAccount code, Account a contact's internal id. G makes an entry of each line whose accounts exist
-- and whose voucher number is not in use (stored, or on an earlier line); D deletes the entries with the listed
-- voucher numbers.
-- Result sets: the message; each line with what became of it (Status).
create function Import_CustomCB(filepath varchar, segmentid int, company_id varchar, createuser int, currency int,
    gentype varchar)
returns setof refcursor language plpgsql as $$
declare msg refcursor; result refcursor; done varchar := case when gentype = 'G' then 'Generated' else 'Deleted' end;
begin
    create temp table entry_file on commit drop as
        select row_number() over () n, trim(f[1]) vno, f[2]::date dt, trim(f[3]) bank, trim(f[4]) account, trim(f[5]) narration,
            coalesce(nullif(trim(f[6]), ''), '0')::numeric receipt, coalesce(nullif(trim(f[7]), ''), '0')::numeric payment,
            exists (select 1 from Trans_CashBankEntries where Entry_CompanyID = company_id and Entry_SegmentID = segmentid
                and Entry_VoucherNo = trim(f[1])) used, ''::varchar status
        from import_rows(filepath) f;
    if gentype = 'G' then
        update entry_file set status = case
            when not exists (select 1 from Master_CashBankAccount where CashBank_Code = bank) then 'Bank account not found'
            when not exists (select 1 from tbl_master_contact where cnt_internalId = account) then 'Account not found'
            when used or exists (select 1 from entry_file e where e.vno = entry_file.vno and e.n < entry_file.n)
                then 'Voucher number in use' else done end;
        insert into Trans_CashBankEntries (Entry_VoucherNo, Entry_Date, Entry_BankAccount, Entry_Account, Entry_Narration,
            Entry_Receipt, Entry_Payment, Entry_CompanyID, Entry_SegmentID, Entry_CurrencyID, Entry_CreateUser, Entry_CreateTime)
            select vno, dt, bank, account, narration, receipt, payment, company_id, segmentid, currency, createuser, now()
            from entry_file where status = done;
    else
        update entry_file set status = case when used then done else 'Not found' end;
        delete from Trans_CashBankEntries using entry_file where Entry_CompanyID = company_id and Entry_SegmentID = segmentid
            and Entry_VoucherNo = vno;
    end if;
    open msg for select count(*) filter (where status = done) || ' of ' || count(*) || ' entries ' || lower(done) as "Message"
        from entry_file;
    open result for select vno as "VoucherNo", bank as "BankAccount", account as "Account", narration as "Narration",
        receipt as "Receipt", payment as "Payment", status as "Status" from entry_file order by n;
    return next msg;
    return next result;
end $$;
