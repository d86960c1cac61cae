-- Die Datenbank der Stammdatenverwaltung (PostgreSQL): Schema y42 (System, Lizenzen) und std (Stammdaten).

create schema if not exists y42;
create schema if not exists std;

-- Die aktuelle Zeit in UTC, ohne Zeitzone.
create or replace function y42.utc_now() returns timestamp as $$
  select (now() at time zone 'utc')::timestamp
$$ language sql stable;

create table y42.benutzer (
  id bigserial primary key,
  login text not null unique
);

create table y42.computer (
  id bigserial primary key,
  name text not null unique
);

create table y42.optionen (
  id bigserial primary key,
  name text not null,
  id_benutzer bigint not null default 0,
  id_computer bigint not null default 0,
  programm text not null default '',
  wert text,
  unique (name, id_benutzer, id_computer, programm)
);

create table y42.lizenzen (
  id bigserial primary key,
  programm text,
  nummer text,
  anz_benutzer integer not null default 0,
  aktiviert_am timestamp,
  gueltig_bis timestamp,
  lizenz_text text,
  daten text,
  lic text
);

-- Die laufenden Arbeitsplätze: jedes laufende Programm erneuert hier minütlich seinen ping.
create table y42.module (
  id_benutzer bigint not null,
  id_computer bigint not null,
  name_modul text not null,
  pfad_exe text not null,
  ping timestamp not null default y42.utc_now(),
  primary key (id_benutzer, id_computer, name_modul, pfad_exe)
);

create table y42.nachrichten (
  id bigserial primary key,
  id_absender bigint references y42.benutzer (id),
  absender_name text,
  gruppe text not null,
  betreff text,
  text text,
  wichtig boolean not null default false,
  erstellt_am timestamp not null default y42.utc_now()
);

create table std.marken (
  id bigserial primary key,
  name text not null,
  bemerkung text,
  import_kennung text
);

-- Die Marken, die das System braucht (z.B. "Allgemein"), gibt es je Name nur einmal.
create unique index marken_system on std.marken (name) where import_kennung = 'System';

create table std.lieferanten (
  id bigserial primary key,
  name text not null,
  kennung text,
  bemerkung text,
  hauptmarke_id bigint references std.marken (id)
);

create table std.lager (
  id bigserial primary key,
  name text not null,
  bemerkung text,
  hat_automatik integer not null default 0,
  script text,
  import_kennung text
);

create table std.preislisten (
  id bigserial primary key,
  name text not null,
  bemerkung text,
  hat_automatik integer not null default 0,
  ist_brutto integer not null default 0,
  import_kennung text,
  script text
);

create table std.steuersaetze (
  id bigserial primary key,
  kennung smallint not null,
  gueltig_ab timestamp not null,
  steuersatz numeric not null
);

create table std.artikel (
  id bigserial primary key,
  variante_von_id bigint references std.artikel (id) on delete set null,
  erstellt_am timestamp not null default localtimestamp,
  geaendert_am timestamp not null default localtimestamp,
  marke_id bigint references std.marken (id),
  artikelnummer text,
  artikelnummer_hersteller text,
  gtin text,
  bezeichnung text,
  zusatz text,
  langtext text,
  warnhinweis text,
  artikelgruppe_kennung text,
  varianten text,
  gewicht numeric,
  info_1 text, info_2 text, info_3 text, info_4 text, info_5 text,
  info_6 text, info_7 text, info_8 text, info_9 text, info_10 text,
  mindestbestand numeric not null default 0,
  verkaufseinheit numeric not null default 0,
  verpackungseinheit numeric not null default 0,
  preiseinheit numeric not null default 0,
  rabattfaehig integer not null default 0,
  bonusfaehig integer not null default 0,
  steuersatz_kennung integer not null default 1,
  grundpreis_menge numeric,
  grundpreis_bezug_menge integer,
  grundpreis_bezug_einheit text,
  hauptlieferant_id bigint references std.lieferanten (id)
);

-- geaendert_am folgt jeder Änderung eines Artikels.
create or replace function std.setze_geaendert_am() returns trigger as $$
begin
  new.geaendert_am := localtimestamp;
  return new;
end
$$ language plpgsql;

create trigger artikel_geaendert_am before update on std.artikel
  for each row execute function std.setze_geaendert_am();

create table std.artikel_lager_r (
  id_artikel bigint not null references std.artikel (id) on delete cascade,
  id_lager bigint not null references std.lager (id),
  bestand numeric,
  primary key (id_artikel, id_lager)
);

create table std.artikel_preislisten_r (
  id_artikel bigint not null references std.artikel (id) on delete cascade,
  id_preisliste bigint not null references std.preislisten (id) on delete cascade,
  anzahl numeric not null default 1,
  preis numeric,
  referenzpreis numeric,
  primary key (id_artikel, id_preisliste, anzahl)
);

-- Preislisten- und Lager-Ids 0 heißen: keine Preisliste, kein Lager.
create table std.marktplaetze (
  id bigserial primary key,
  name text not null,
  bemerkung text,
  info_beim_bearbeiten text,
  preisliste_id bigint not null default 0,
  preisliste_2_id bigint not null default 0,
  preisliste_3_id bigint not null default 0,
  preisliste_4_id bigint not null default 0,
  preisliste_5_id bigint not null default 0,
  preisliste_bezeichnung text,
  preisliste_2_bezeichnung text,
  preisliste_3_bezeichnung text,
  preisliste_4_bezeichnung text,
  preisliste_5_bezeichnung text,
  lager_id bigint not null default 0,
  lager_2_id bigint not null default 0,
  lager_3_id bigint not null default 0,
  lager_4_id bigint not null default 0,
  lager_5_id bigint not null default 0,
  lager_bezeichnung text,
  lager_2_bezeichnung text,
  lager_3_bezeichnung text,
  lager_4_bezeichnung text,
  lager_5_bezeichnung text,
  script_kategorien text
);

create table std.marktplaetze_lager_r (
  id_marktplatz bigint not null references std.marktplaetze (id) on delete cascade,
  id_lager bigint not null references std.lager (id) on delete cascade,
  primary key (id_marktplatz, id_lager)
);

create table std.bestellungen (
  id bigserial primary key,
  erstellt_am timestamp not null default y42.utc_now()
);

create table std.bestellpositionen (
  id bigserial primary key,
  id_bestellung bigint not null references std.bestellungen (id) on delete cascade,
  in_wws_verarbeitet integer not null default 0
);
