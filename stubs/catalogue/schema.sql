-- Stand-in for the photo catalogue that another program writes: the tables and columns that the
-- screen saver's SQL reads, in their plainest form. make_catalogue.py fills them.
create table Adobe_images (id_local integer primary key, rootFile integer, captureTime text, touchTime real,
    orientation text, rating integer, pick integer, fileFormat text, colorLabels text, fileWidth integer,
    fileHeight integer, aspectRatioCache real, bitDepth integer, colorMode integer, copyName text,
    copyReason text, sidecarStatus integer);
create table AgLibraryRootFolder (id_local integer primary key, absolutePath text, name text);
create table AgLibraryFolder (id_local integer primary key, rootFolder integer, pathFromRoot text);
create table AgLibraryFile (id_local integer primary key, id_global text, folder integer, baseName text,
    extension text, idx_filename text);
create table Adobe_AdditionalMetadata (id_local integer primary key, image integer, xmp text,
    externalXmpIsDirty integer);
create table Adobe_imageDevelopSettings (id_local integer primary key, image integer, croppedWidth text,
    grayscale integer, settingsID text, hasDevelopAdjustmentsEx integer);
create table AgHarvestedDNGMetadata (id_local integer primary key, image integer, hasFastLoadData integer);
create table AgDNGProxyInfo (id_local integer primary key, fileUUID text);
create table AgHarvestedExifMetadata (id_local integer primary key, image integer, cameraModelRef integer,
    cameraSNRef integer, lensRef integer, focalLength real, aperture real, shutterSpeed real,
    isoSpeedRating integer, flashFired integer, hasGPS integer);
create table AgHarvestedIptcMetadata (id_local integer primary key, image integer, cityRef integer,
    countryRef integer, locationRef integer, stateRef integer, creatorRef integer, jobIdentifierRef integer,
    copyrightState integer);
create table AgLibraryIPTC (id_local integer primary key, image integer, caption text);
create table AgInternedExifCameraModel (id_local integer primary key, value text);
create table AgInternedExifCameraSN (id_local integer primary key, value text);
create table AgInternedExifLens (id_local integer primary key, value text);
create table AgInternedIptcCity (id_local integer primary key, value text);
create table AgInternedIptcCountry (id_local integer primary key, value text);
create table AgInternedIptcLocation (id_local integer primary key, value text);
create table AgInternedIptcState (id_local integer primary key, value text);
create table AgInternedIptcCreator (id_local integer primary key, value text);
create table AgInternedIptcJobIdentifier (id_local integer primary key, value text);
create table AgLibraryKeyword (id_local integer primary key, genealogy text, name text, lc_name text);
create table AgLibraryKeywordImage (id_local integer primary key, image integer, tag integer);
create table AgLibraryKeywordSynonym (id_local integer primary key, keyword integer, name text, lc_name text);
create table AgLibraryCollection (id_local integer primary key, creationId text, genealogy text, name text,
    parent integer);
create table AgLibraryCollectionImage (id_local integer primary key, collection integer, image integer,
    positionInCollection real);
create table AgLibraryCollectionContent (id_local integer primary key, collection integer, content text,
    owningModule text);
