#!/usr/bin/env python3
"""Stand-in for the photo-library program: writes a catalogue the screen saver can read.

Usage: make_catalogue.py SPEC.json

SPEC names the catalogue to write ("catalogue": ".../Name.lrcat"), optionally a preferences file
that points at it ("preferences": ".../Lightroom 5 Preferences.agprefs"), the pictures, each a
JPEG file with its values, and the collections:

  {"catalogue": "/tmp/x/Test.lrcat",
   "pictures": [{"jpeg": "a.jpg", "captureTime": "2020-05-10T09:00:00", "rating": 3, "pick": 0,
                 "orientation": "AB", "fileFormat": "JPG", "label": "Red", "camera": "Cam",
                 "lens": "Lens", "focalLength": 50, "aperture": 4, "shutterSpeed": 6.643856,
                 "iso": 100, "flash": 0, "caption": "...", "title": "...", "city": "...",
                 "country": "...", "location": "...", "keywords": ["sea", "boat"],
                 "quality": "standard", "cameraSN": "...", "state": "...", "creator": "...",
                 "jobIdentifier": "...", "copyName": "..."}],
   "collections": [{"name": "Regular", "pictures": [1, 0]},
                   {"name": "Smart", "criteria": "s = { ... }"},
                   {"name": "Group", "children": [{"name": ..., ...}]}]}

Collections list pictures by their index in "pictures", in the order they are shown. Previews go
to "<Name> Previews.lrdata/<first character of id_global>/<first four>/<id_global>-1.lrprev".
All values reach the SQL as parameters.
"""
import json, os, shutil, sqlite3, sys, uuid

SCHEMA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "schema.sql")
TYPES = {"collection": "com.adobe.ag.library.collection",
         "smart": "com.adobe.ag.library.smart_collection",
         "group": "com.adobe.ag.library.group"}


def interned(db, table, value):
    """Returns the id of value in one of the catalogue's interned-value tables."""
    if value is None:
        return None
    row = db.execute("select id_local from %s where value = ?" % table, (value,)).fetchone()
    if row:
        return row[0]
    return db.execute("insert into %s (value) values (?)" % table, (value,)).lastrowid


def write_preview(folder, id_global, jpeg, quality):
    path = os.path.join(folder, id_global[0], id_global[:4])
    os.makedirs(path, exist_ok=True)
    with open(jpeg, "rb") as source, open(os.path.join(path, id_global + "-1.lrprev"), "wb") as preview:
        header = 'AgHg\nquality = "%s",\nlevel_1' % quality
        preview.write(header.encode() + b"\0" + source.read())


def add_picture(db, number, picture, previews):
    id_global = str(uuid.uuid4()).upper()
    base, extension = os.path.splitext(os.path.basename(picture["jpeg"]))
    root = db.execute("insert into AgLibraryRootFolder (absolutePath, name) values (?, ?)",
                      (os.path.dirname(os.path.abspath(picture["jpeg"])) + "/", "pictures")).lastrowid
    folder = db.execute("insert into AgLibraryFolder (rootFolder, pathFromRoot) values (?, '')", (root,)).lastrowid
    file_id = db.execute("insert into AgLibraryFile (id_global, folder, baseName, extension, idx_filename) "
                         "values (?, ?, ?, ?, ?)", (id_global, folder, base, extension[1:],
                                                    base + extension)).lastrowid
    image = db.execute("insert into Adobe_images (rootFile, captureTime, touchTime, orientation, rating, pick, "
                       "fileFormat, colorLabels, fileWidth, fileHeight, copyName, sidecarStatus) "
                       "values (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, 0)",
                       (file_id, picture.get("captureTime"), number, picture.get("orientation", "AB"),
                        picture.get("rating"), picture.get("pick", 0), picture.get("fileFormat", "JPG"),
                        picture.get("label", ""), picture.get("width", 0), picture.get("height", 0),
                        picture.get("copyName"))).lastrowid
    title = picture.get("title")
    xmp = ('<x:xmpmeta><dc:title><rdf:Alt><rdf:li xml:lang="x-default">%s</rdf:li></rdf:Alt></dc:title>'
           '</x:xmpmeta>' % title) if title else "<x:xmpmeta></x:xmpmeta>"
    db.execute("insert into Adobe_AdditionalMetadata (image, xmp, externalXmpIsDirty) values (?, ?, 0)",
               (image, xmp))
    db.execute("insert into Adobe_imageDevelopSettings (image, croppedWidth, grayscale) values (?, 'uncropped', 0)",
               (image,))
    db.execute("insert into AgLibraryIPTC (image, caption) values (?, ?)", (image, picture.get("caption")))
    db.execute("insert into AgHarvestedExifMetadata (image, cameraModelRef, cameraSNRef, lensRef, focalLength, "
               "aperture, shutterSpeed, isoSpeedRating, flashFired, hasGPS) values (?, ?, ?, ?, ?, ?, ?, ?, ?, 0)",
               (image, interned(db, "AgInternedExifCameraModel", picture.get("camera")),
                interned(db, "AgInternedExifCameraSN", picture.get("cameraSN")),
                interned(db, "AgInternedExifLens", picture.get("lens")), picture.get("focalLength"),
                picture.get("aperture"), picture.get("shutterSpeed"), picture.get("iso"), picture.get("flash")))
    db.execute("insert into AgHarvestedIptcMetadata (image, cityRef, countryRef, locationRef, stateRef, creatorRef, "
               "jobIdentifierRef) values (?, ?, ?, ?, ?, ?, ?)",
               (image, interned(db, "AgInternedIptcCity", picture.get("city")),
                interned(db, "AgInternedIptcCountry", picture.get("country")),
                interned(db, "AgInternedIptcLocation", picture.get("location")),
                interned(db, "AgInternedIptcState", picture.get("state")),
                interned(db, "AgInternedIptcCreator", picture.get("creator")),
                interned(db, "AgInternedIptcJobIdentifier", picture.get("jobIdentifier"))))
    for keyword in picture.get("keywords", []):
        row = db.execute("select id_local from AgLibraryKeyword where lc_name = ?", (keyword.lower(),)).fetchone()
        if row:
            tag = row[0]
        else:
            tag = db.execute("insert into AgLibraryKeyword (name, lc_name) values (?, ?)",
                             (keyword, keyword.lower())).lastrowid
            db.execute("update AgLibraryKeyword set genealogy = ? where id_local = ?", (segment(tag), tag))
        db.execute("insert into AgLibraryKeywordImage (image, tag) values (?, ?)", (image, tag))
    write_preview(previews, id_global, picture["jpeg"], picture.get("quality", "standard"))
    return image


def segment(id_local):
    """One step of a genealogy: '/', two characters of the id's length, then the id."""
    return "/%02d%d" % (len(str(id_local)), id_local)


def add_collection(db, collection, images, parent_genealogy="", parent=None):
    kind = "group" if "children" in collection else "smart" if "criteria" in collection else "collection"
    # Ids of five digits make each genealogy step 8 characters long.
    next_id = db.execute("select coalesce(max(id_local), 10000) + 1 from AgLibraryCollection").fetchone()[0]
    genealogy = parent_genealogy + segment(next_id)
    db.execute("insert into AgLibraryCollection (id_local, creationId, genealogy, name, parent) "
               "values (?, ?, ?, ?, ?)", (next_id, TYPES[kind], genealogy, collection["name"], parent))
    for position, index in enumerate(collection.get("pictures", [])):
        db.execute("insert into AgLibraryCollectionImage (collection, image, positionInCollection) "
                   "values (?, ?, ?)", (next_id, images[index], position))
    if kind == "smart":
        db.execute("insert into AgLibraryCollectionContent (collection, content, owningModule) "
                   "values (?, ?, 'ag.library.smart_collection')", (next_id, collection["criteria"]))
    for child in collection.get("children", []):
        add_collection(db, child, images, genealogy, next_id)


def main(spec_file):
    with open(spec_file) as f:
        spec = json.load(f)
    catalogue = os.path.abspath(spec["catalogue"])
    previews = catalogue[:-len(".lrcat")] + " Previews.lrdata"
    shutil.rmtree(previews, ignore_errors=True)
    os.makedirs(previews)
    if os.path.exists(catalogue):
        os.remove(catalogue)
    db = sqlite3.connect(catalogue)
    with open(SCHEMA) as f:
        db.executescript(f.read())
    images = [add_picture(db, number, picture, previews) for number, picture in enumerate(spec["pictures"])]
    for collection in spec.get("collections", []):
        add_collection(db, collection, images)
    db.commit()
    db.close()
    if "preferences" in spec:
        os.makedirs(os.path.dirname(spec["preferences"]), exist_ok=True)
        with open(spec["preferences"], "w") as f:
            f.write('prefs = {\n\tlibraryToLoad20 = "%s",\n}\n' % catalogue)
    print(catalogue)


if __name__ == "__main__":
    main(sys.argv[1])
