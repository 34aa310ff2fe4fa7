-- Schemat bazy danych okien serwisu (samochody, wizyty, towarDodaj, Towar): tylko kolumny,
-- które czyta i zapisuje program. Tabelę nex_zl_wizyty tworzy okno wizyty ("Wygeneruj tabele").

create table nex_zl_samochody (zls_id numeric(18,0) not null primary key, zls_khid int, zls_nrrej varchar(13),
    zls_marka varchar(55), zls_model varchar(55), zls_pojsilnika varchar(55), zls_moc varchar(55),
    zls_rokprod varchar(55), zls_nrvin varchar(55), zls_inne1 varchar(15), zls_inne2 varchar(15));

create table nex_zl_mechanik (zlm_id bigint not null primary key, zlm_nazwisko varchar(50), zlm_imie varchar(50),
    zlm_termin int not null default 0);

-- Ustawienia wydruku; 102 i 103 to pierwsza i ostatnia godzina terminarza.
create table nex_zl_wydruk (zlw_id int not null primary key, zlw_1wartosc varchar(255));
insert into nex_zl_wydruk (zlw_id, zlw_1wartosc) values (1, '');
insert into nex_zl_wydruk (zlw_id, zlw_1wartosc) values (102, '07:00');
insert into nex_zl_wydruk (zlw_id, zlw_1wartosc) values (103, '18:00');

create table nex_zl_pozycje (zlp_id numeric(18,0) not null primary key, zlp_zlid numeric(18,0), zlp_twid int,
    zlp_rodzaj int, zlp_cenab decimal(18,2), zlp_ilosc decimal(18,3), zlp_rabat decimal(18,2),
    zlp_wartosc decimal(18,2), zlp_opisnasz varchar(255), zlp_del int, zlp_mechanik bigint);

create table nex_zl_przyjecie (zlpr_id numeric(18,0) not null primary key, zlpr_zlid numeric(18,0),
    zlpr_opisklient varchar(4000), zlpr_opisnasz varchar(255), zlpr_cenab decimal(18,2), zlpr_ilosc decimal(18,3),
    zlpr_rabat decimal(18,2), zlpr_wartosc decimal(18,2), zlpr_del int, zlpr_inne1 varchar(50),
    zlpr_inne2 varchar(50), zlpr_inne3 varchar(50), zlpr_inne4 varchar(50));

-- Towary i ceny (cbCenaS w Serwis.exe.config wskazuje kolumnę ceny z tw_Cena).
create table tw__Towar (tw_Id int not null primary key, tw_Symbol varchar(20), tw_Nazwa varchar(50), tw_Opis varchar(255));
create table tw_Cena (tc_Id int not null primary key, tc_IdTowar int, tc_CenaBrutto1 decimal(18,2), tc_CenaBrutto2 decimal(18,2));

-- Wersja "mikro": towary w tw__ewid, ceny poziomów (1 - D, 2 - H, inne - S) w tw_ceny.
create table tw__ewid (tw_id int not null primary key, tw_symbol varchar(20), tw_nazwa varchar(50), tw_opis varchar(255));
create table tw_ceny (tc_id int not null primary key, tc_idtowaru int, tc_idpoziomu int, tc_cenabrutto decimal(18,2));
