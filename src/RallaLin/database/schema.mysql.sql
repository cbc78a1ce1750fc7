-- Tables of the GynData records, MySQL. Keys are made by the server (AUTO_INCREMENT).
CREATE TABLE ACL_MEDECIN (
  code_acl_medecin INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  code_medecin INT,
  code_medauth INT,
  code_groupe INT
);

CREATE TABLE FSE_EXECUTANT (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  nom VARCHAR(100),
  prenom VARCHAR(100),
  numero VARCHAR(100),
  cle VARCHAR(100),
  specialite VARCHAR(100),
  zone_tarifaire VARCHAR(100),
  mode_exercice VARCHAR(100),
  code_convention VARCHAR(100)
);

CREATE TABLE FSE_FACTURE_TYPE (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  code_patient INT,
  code_medecin INT,
  ordre INT,
  libelle VARCHAR(255),
  libelle_actes VARCHAR(255),
  fse_montant DECIMAL(10,2),
  fse_empreinte TEXT,
  date_acte TIMESTAMP NULL DEFAULT NULL
);

CREATE TABLE GLB_GROUPE (
  code_groupe INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  lib_groupe VARCHAR(100),
  est_medecin INT,
  ordre INT,
  inactif INT
);

-- Only counted by GLB_GROUPE.alloToDeleteFromDB.
CREATE TABLE GLB_MEDECIN (
  code_medecin INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  code_groupe INT
);
CREATE INDEX IDX_GLB_MEDECIN_GROUPE ON GLB_MEDECIN (code_groupe);
