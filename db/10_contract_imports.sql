-- Contract masters (NCDEX, IINX, ACE), MCX-SX VaR margins, closing rates and BSE scrips, loaded from the exchange files
-- that the import pages copy into SaveCSVsql. The module parameter carries the page's action name and is not used.

-- The fields of each non-blank line after the first of a server file, split at commas and trimmed.
create function import_rows(path varchar) returns setof text[] language sql as $$
    select regexp_split_to_array(trim(l), '\s*,\s*')
    from regexp_split_to_table(pg_read_file(path), '\r?\n') with ordinality f(l, n)
    where n > 1 and trim(l) <> '' order by n
$$;

-- The contracts of a contract file: CSV with a header row; Symbol, Instrument, ExpiryDate (yyyy-mm-dd), LotSize, TickSize.
create function contract_rows(path varchar)
returns table (symbol text, instrument text, expiry date, lotsize numeric, ticksize numeric) language sql as $$
    select r[1], r[2], r[3]::date, r[4]::numeric, r[5]::numeric from import_rows(path) r
$$;

create table Master_IINXContracts (
    Contract_Symbol varchar(30) not null,
    Contract_Instrument varchar(10),
    Contract_ExpiryDate date not null,
    Contract_LotSize numeric(18, 4),
    Contract_TickSize numeric(18, 4),
    Contract_ModifyUser int,
    Contract_ModifyTime timestamp default now(),
    primary key (Contract_Symbol, Contract_ExpiryDate)
);
create table Master_ACEContracts (like Master_IINXContracts including all);
create table Master_NCDEXContracts (like Master_IINXContracts including defaults, Contract_ExchangeSegmentID int,
    primary key (Contract_ExchangeSegmentID, Contract_Symbol, Contract_ExpiryDate));

-- Adds the NCDEX contracts of a contract file (layout: contract_rows) to the exchange segment, replacing those already there.
create function SP_INSUP_NCDEXContractsCSV(module varchar, filepath varchar, modifyuser int, commodityexchangeid int)
returns void language sql as $$
    delete from Master_NCDEXContracts t using contract_rows(filepath) c where t.Contract_ExchangeSegmentID = commodityexchangeid
        and (t.Contract_Symbol, t.Contract_ExpiryDate) = (c.symbol, c.expiry);
    insert into Master_NCDEXContracts select c.*, modifyuser, now(), commodityexchangeid from contract_rows(filepath) c;
$$;

-- Adds the IINX contracts of a contract file (layout: contract_rows), replacing those already there.
create function Import_IINXContractCSV(module varchar, filepath varchar, modifyuser int) returns void language sql as $$
    delete from Master_IINXContracts t using contract_rows(filepath) c where (t.Contract_Symbol, t.Contract_ExpiryDate) = (c.symbol, c.expiry);
    insert into Master_IINXContracts select c.*, modifyuser from contract_rows(filepath) c;
$$;

-- How many contracts of an ACE contract file (layout: contract_rows) were imported before.
create function CheckACEContractsCSV(module varchar, filepath varchar, modifyuser int) returns bigint language sql as $$
    select count(*) from Master_ACEContracts t join contract_rows(filepath) c on (t.Contract_Symbol, t.Contract_ExpiryDate) = (c.symbol, c.expiry)
$$;

-- Adds the ACE contracts of a new contract file (layout: contract_rows).
create function Import_ACEContractsCSV(module varchar, filepath varchar, modifyuser int) returns void language sql as $$
    insert into Master_ACEContracts select c.*, modifyuser from contract_rows(filepath) c
$$;

-- Loads an ACE contract file (layout: contract_rows) whose contracts were imported before: they are replaced.
create function Import_ACEContractsCSVModified(module varchar, filepath varchar, modifyuser int) returns void language sql as $$
    delete from Master_ACEContracts t using contract_rows(filepath) c where (t.Contract_Symbol, t.Contract_ExpiryDate) = (c.symbol, c.expiry);
    select Import_ACEContractsCSV(module, filepath, modifyuser);
$$;

-- VaR margins (percent) of the MCX-SX symbols by day, for a company's segment.
create table Trans_MCXSXVarMargin (
    Var_ExchangeSegmentID int not null,
    Var_CompanyID varchar(10) not null,
    Var_Date date not null,
    Var_Symbol varchar(30) not null,
    Var_Margin numeric(9, 4),
    Var_ExtremeLossMargin numeric(9, 4),
    Var_ModifyUser int,
    Var_ModifyTime timestamp default now(),
    primary key (Var_ExchangeSegmentID, Var_CompanyID, Var_Date, Var_Symbol)
);

-- Loads an MCX-SX VaR file for the company's segment, replacing the margins already there for the same day and symbol.
-- File: CSV with a header row; Date (yyyy-mm-dd), Symbol, VaRMargin, ExtremeLossMargin.
create function Import_VAR_MCXSX(module varchar, filepath varchar, modifyuser int, excsegmt int, exchangetrades_companyid varchar)
returns void language sql as $$
    delete from Trans_MCXSXVarMargin t using import_rows(filepath) r where (t.Var_ExchangeSegmentID, t.Var_CompanyID, t.Var_Date, t.Var_Symbol)
        = (excsegmt, exchangetrades_companyid, r[1]::date, r[2]);
    insert into Trans_MCXSXVarMargin select excsegmt, exchangetrades_companyid, r[1]::date, r[2], r[3]::numeric, r[4]::numeric, modifyuser
    from import_rows(filepath) r;
$$;

-- Closing rates by exchange (MCXSX, BSECDX, BSEINDEX) and day: futures (with expiry), options (expiry, strike, CE or PE),
-- reference rates and index closing values (symbol alone).
create table Trans_ClosingRates (
    ClosingRate_Exchange varchar(10) not null,
    ClosingRate_Date date not null,
    ClosingRate_Symbol varchar(30) not null,
    ClosingRate_ExpiryDate date,
    ClosingRate_Strike numeric(18, 4),
    ClosingRate_OptionType varchar(2),
    ClosingRate_Rate numeric(18, 6),
    ClosingRate_ModifyUser int,
    ClosingRate_ModifyTime timestamp default now(),
    constraint ClosingRate_Key unique nulls not distinct (ClosingRate_Exchange, ClosingRate_Date, ClosingRate_Symbol,
        ClosingRate_ExpiryDate, ClosingRate_Strike, ClosingRate_OptionType)
);

-- Loads an exchange's closing rates from a CSV file with a header row: Date (yyyy-mm-dd), Symbol, then the expiry date,
-- strike, option type and rate at the given field positions (0: not in the file; a blank strike or type: none). A rate
-- already there for the same day and contract is replaced.
create function closing_rates_load(exchange varchar, filepath varchar, modifyuser int, expiry int, strike int, opt int, rate int)
returns void language sql as $$
    insert into Trans_ClosingRates select exchange, r[1]::date, r[2], r[expiry]::date, nullif(r[strike], '')::numeric,
        nullif(r[opt], ''), r[rate]::numeric, modifyuser from import_rows(filepath) r
    on conflict on constraint ClosingRate_Key do update set ClosingRate_Rate = excluded.ClosingRate_Rate,
        ClosingRate_ModifyUser = excluded.ClosingRate_ModifyUser, ClosingRate_ModifyTime = now()
$$;

-- MCX-SX FO closing rates. File: Date, Symbol, ExpiryDate, StrikePrice, OptionType, ClosePrice (futures: strike and type blank).
create function Import_MCXSXFOClosingRates(module varchar, filepath varchar, modifyuser int) returns void language sql as $$
    select closing_rates_load('MCXSX', filepath, modifyuser, 3, 4, 5, 6)
$$;

-- BSE CDX futures closing rates. File: Date, Symbol, ExpiryDate, ClosePrice.
create function Import_BSECDXClosingRate(filepath varchar, modifyuser int) returns void language sql as $$
    select closing_rates_load('BSECDX', filepath, modifyuser, 3, 0, 0, 4)
$$;

-- BSE CDX options closing rates. File: Date, Symbol, ExpiryDate, StrikePrice, OptionType (CE or PE), ClosePrice.
create function Import_BSECDXClosingRate2(filepath varchar, modifyuser int) returns void language sql as $$
    select closing_rates_load('BSECDX', filepath, modifyuser, 3, 4, 5, 6)
$$;

-- BSE CDX reference rates of the underlying currency pairs. File: Date, Symbol, ReferenceRate.
create function Import_BSECDXClosingRate3(filepath varchar, modifyuser int) returns void language sql as $$
    select closing_rates_load('BSECDX', filepath, modifyuser, 0, 0, 0, 3)
$$;

-- BSE index closing values. File: Date, IndexName, ClosingValue.
create function Import_BSEINDEXCLOSE(filepath varchar, module varchar) returns void language sql as $$
    select closing_rates_load('BSEINDEX', filepath, null, 0, 0, 0, 3)
$$;

-- BSE scrips of an exchange segment, with the date of the file that loaded each.
create table Master_BSEScrips (
    Scrip_ExchangeSegmentID int not null,
    Scrip_Code varchar(10) not null,
    Scrip_Symbol varchar(20),
    Scrip_Name varchar(100),
    Scrip_ISIN varchar(12),
    Scrip_FileDate date,
    Scrip_ModifyUser int,
    Scrip_ModifyTime timestamp default now(),
    primary key (Scrip_ExchangeSegmentID, Scrip_Code)
);

-- Loads a scrip file into the segment's scrips, replacing those already there, unless a file of a later date was loaded
-- before: then one row ('Old File', who loaded the latest one, when) and nothing loaded.
-- File (.txt): line 1 the file's date (yyyy-mm-dd); then a scrip a line: Code, Symbol, Name, ISIN (comma-separated).
create function IMPORT_BSECRIP(module varchar, modifyuser int, excsegmt int, filepath varchar)
returns table (result text, importby text, importdate text) language plpgsql as $$
declare
    filedate date := btrim(split_part(pg_read_file(filepath), E'\n', 1), E' \r')::date;
    latest record;
begin
    select s.Scrip_FileDate, u.user_name, s.Scrip_ModifyTime into latest from Master_BSEScrips s
        left join tbl_master_user u on u.user_id = s.Scrip_ModifyUser
    where s.Scrip_ExchangeSegmentID = excsegmt order by s.Scrip_FileDate desc, s.Scrip_ModifyTime desc limit 1;
    if latest.Scrip_FileDate > filedate then
        return query select 'Old File', latest.user_name::text, to_char(latest.Scrip_ModifyTime, 'DD Mon YYYY HH24:MI');
        return;
    end if;
    delete from Master_BSEScrips s using import_rows(filepath) r where s.Scrip_ExchangeSegmentID = excsegmt and s.Scrip_Code = r[1];
    insert into Master_BSEScrips select excsegmt, r[1], r[2], r[3], r[4], filedate, modifyuser from import_rows(filepath) r;
end
$$;
