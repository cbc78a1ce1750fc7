/* Tables of the GynData records, Firebird. A new key is drawn from the generator
   "G" + table name. */
CREATE TABLE ACL_MEDECIN (
  code_acl_medecin INTEGER NOT NULL PRIMARY KEY,
  code_medecin INTEGER,
  code_medauth INTEGER,
  code_groupe INTEGER
);
CREATE GENERATOR GACL_MEDECIN;

CREATE TABLE FSE_EXECUTANT (
  id INTEGER NOT NULL PRIMARY KEY,
  nom VARCHAR(100),
  prenom VARCHAR(100),
  numero VARCHAR(100),
  cle VARCHAR(100),
  specialite VARCHAR(100),
  zone_tarifaire VARCHAR(100),
  mode_exercice VARCHAR(100),
  code_convention VARCHAR(100)
);
CREATE GENERATOR GFSE_EXECUTANT;

CREATE TABLE FSE_FACTURE_TYPE (
  id INTEGER NOT NULL PRIMARY KEY,
  code_patient INTEGER,
  code_medecin INTEGER,
  ordre INTEGER,
  libelle VARCHAR(255),
  libelle_actes VARCHAR(255),
  fse_montant DECIMAL(10,2),
  fse_empreinte BLOB SUB_TYPE TEXT,
  date_acte TIMESTAMP
);
CREATE GENERATOR GFSE_FACTURE_TYPE;

CREATE TABLE GLB_GROUPE (
  code_groupe INTEGER NOT NULL PRIMARY KEY,
  lib_groupe VARCHAR(100),
  est_medecin INTEGER,
  ordre INTEGER,
  inactif INTEGER
);
CREATE GENERATOR GGLB_GROUPE;

/* Only counted by GLB_GROUPE.alloToDeleteFromDB. */
CREATE TABLE GLB_MEDECIN (
  code_medecin INTEGER NOT NULL PRIMARY KEY,
  code_groupe INTEGER
);
CREATE INDEX IDX_GLB_MEDECIN_GROUPE ON GLB_MEDECIN (code_groupe);

COMMIT;
