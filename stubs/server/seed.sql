-- Stand-in for the app's backend data: seed for stubs/server (SQLite), loaded at start.
-- Places around Hannover's centre (52.374444, 9.738611). Dates are relative to the start (days/hours).
CREATE TABLE kunden(ID INTEGER PRIMARY KEY, Name1 TEXT, Name2 TEXT, Beschreibung TEXT, Email TEXT, Telefon TEXT, Facebook TEXT);
-- Zeiten: opening hours "Mo-Fr 07:00-19:00, Sa 08:00-14:00"; NULL = always open, '' = closed
CREATE TABLE kunden_adressen(ID INTEGER PRIMARY KEY, KundenID INT, Strasse TEXT, Hausnr TEXT, PLZ TEXT, Ort TEXT, Lat REAL, Lng REAL, Zeiten TEXT);
-- AdresseID NULL: the offer stands at every address of the provider
CREATE TABLE angebote(ID INTEGER PRIMARY KEY, KundenID INT, AdresseID INT, Titel TEXT, Untertitel TEXT, Preis REAL, AlterPreis REAL,
  Typ TEXT, Suchworte TEXT, Von TEXT, Bilder INT, Privat TEXT DEFAULT '', Unschaerfe INT DEFAULT 1, PetrolStation INT DEFAULT 0, Text TEXT);
CREATE TABLE kategorien(ID INTEGER PRIMARY KEY, Bezeichnung TEXT, Typ TEXT);
CREATE TABLE angebote_seiten(AngebotID INT, KategorieID INT, Art TEXT);
CREATE TABLE pins(ID INTEGER PRIMARY KEY, Titel TEXT, Beschreibung TEXT, Ort TEXT, Lat REAL, Lng REAL, Zeit TEXT, Likes INT DEFAULT 0, Dislikes INT DEFAULT 0, Bild BLOB);
CREATE TABLE kommentare(ID INTEGER PRIMARY KEY, PinID INT, Text TEXT, Zeit TEXT);
CREATE TABLE geraete(ID INTEGER PRIMARY KEY, AppID TEXT UNIQUE, PushID TEXT, Filialen TEXT, Anbieter TEXT, Zeit TEXT);

INSERT INTO kunden VALUES
(1,'Bäckerei Kornblume','Backstube seit 1921','Handwerkliches Brot und Gebäck aus Hannover.','info@kornblume.example','0511 123450','http://www.facebook.example/kornblume'),
(2,'Pizzeria Leine','Italienische Küche','Pizza aus dem Steinofen, Pasta und Dolci.','ciao@leine.example','0511 223344',''),
(3,'Modehaus Kröpcke','Mode für Sie und Ihn','Mode, Schuhe und Accessoires in der City.','service@kroepcke.example','0511 998877','http://www.facebook.example/kroepcke'),
(4,'Elektro Maschsee','Technik & Service','Fernseher, Computer, Haushaltsgeräte.','','0511 445566',''),
(5,'Apotheke am Steintor','','Beratung, Impfungen, Kosmetik.','apotheke@steintor.example','0511 135790',''),
(6,'Kino am Raschplatz','Filmtheater','Aktuelle Filme, Sneak Preview, Kindervorstellungen.','kino@raschplatz.example','',''),
(7,'Stadtnachrichten Hannover','Neues aus der Stadt','Nachrichten und Termine aus Hannover.','redaktion@stadt.example','',''),
(8,'Shop Example','Der Onlineshop','Bestellen rund um die Uhr, Lieferung frei Haus.','kontakt@shop.example','',''),
(9,'Privatanbieter','','Privater Verkauf.','privat@mail.example','',''),
(10,'Nordtank','Tankstelle','Tankstelle mit Shop und Waschanlage.','','0511 700700',''),
(11,'Sprint','Freie Tankstelle','Günstig tanken.','','','');

INSERT INTO kunden_adressen VALUES
(0,8,'www.shop.example','','','',0,0,NULL),
(1,1,'Georgstraße','10','30159','Hannover',52.3771,9.7386,'Mo-Sa 06:30-19:00, So 08:00-12:00'),
(2,1,'Lister Meile','45','30161','Hannover',52.3880,9.7530,'Mo-Sa 06:30-18:30'),
(3,1,'Limmerstraße','2','30451','Hannover',52.3660,9.7000,'Mo-Fr 07:00-18:00, Sa 07:00-13:00'),
(4,2,'Limmerstraße','58','30451','Hannover',52.3720,9.7180,'Di-So 11:30-23:00'),
(5,2,'Hildesheimer Straße','20','30169','Hannover',52.3600,9.7480,'Mo-So 11:30-22:30'),
(6,3,'Georgstraße','30','30159','Hannover',52.3720,9.7420,'Mo-Sa 10:00-20:00'),
(7,4,'Hildesheimer Straße','100','30880','Laatzen',52.3150,9.7970,'Mo-Sa 09:00-20:00'),
(8,4,'Havelser Straße','1','30823','Garbsen',52.4180,9.5980,'Mo-Sa 09:00-20:00'),
(14,4,'Hamburger Straße','9','38114','Braunschweig',52.2650,10.5210,'Mo-Sa 09:00-20:00'),
(9,5,'Steintorplatz','3','30159','Hannover',52.3760,9.7320,'Mo-Fr 08:00-19:00, Sa 09:00-16:00'),
(10,6,'Raschplatz','5','30161','Hannover',52.3790,9.7430,'Mo-So 14:00-24:00'),
(11,6,'Walsroder Straße','90','30851','Langenhagen',52.4400,9.7400,'Mo-So 14:00-24:00'),
(12,7,'Trammplatz','2','30159','Hannover',52.3670,9.7380,'Mo-Fr 08:00-18:00'),
(13,9,'Podbielskistraße','120','30177','Hannover',52.3900,9.7500,NULL),
(20,10,'Hamburger Allee','3','30161','Hannover',52.3830,9.7480,'Mo-So 00:00-24:00'),
(21,10,'Vahrenwalder Straße','200','30165','Hannover',52.4020,9.7360,'Mo-So 00:00-24:00'),
(22,10,'Hildesheimer Straße','250','30519','Hannover',52.3420,9.7650,'Mo-So 00:00-24:00'),
(23,10,'Podbielskistraße','300','30655','Hannover',52.3950,9.7950,''),
(24,10,'Göttinger Chaussee','80','30453','Hannover',52.3500,9.7150,'Mo-So 00:00-24:00'),
(25,10,'Messeschnellweg','12','30880','Laatzen',52.3200,9.8150,'Mo-So 00:00-24:00'),
(26,10,'Hannoversche Straße','40','30823','Garbsen',52.4150,9.6000,'Mo-So 00:00-24:00'),
(27,11,'Iltener Straße','7','31275','Lehrte',52.3700,9.9700,'Mo-So 00:00-24:00'),
(28,11,'Burgwedeler Straße','15','30916','Isernhagen',52.4350,9.8300,'Mo-So 00:00-24:00'),
(29,11,'Hansastraße','30','30952','Ronnenberg',52.3200,9.6550,'Mo-So 00:00-24:00'),
(30,11,'Wolfenbütteler Straße','50','38124','Braunschweig',52.2650,10.5210,'Mo-So 00:00-24:00');

-- (ID, KundenID, AdresseID, Titel, Untertitel, Preis, AlterPreis, Typ, Suchworte, Von (days), Bilder)
INSERT INTO angebote(ID,KundenID,AdresseID,Titel,Untertitel,Preis,AlterPreis,Typ,Suchworte,Von,Bilder) VALUES
(1,1,NULL,'Frische Brötchen','10 Stück vom Bäcker',2.49,3.99,'P','brötchen frühstück bäcker',-2,2),
(2,1,NULL,'Butter-Croissant','Mit französischer Butter',0.89,1.39,'P','croissant frühstück',-5,1),
(3,1,NULL,'Erdbeertorte','Ganze Torte, 12 Stück',14.90,22.90,'P','torte kuchen erdbeer',1,2),
(4,1,NULL,'Frühstücks-Menü','Kaffee, Brötchen, Ei',4.99,6.50,'P','frühstück kaffee',-1,0),
(5,1,NULL,'Kaffee to go','Alle Größen',1.50,2.20,'P','kaffee',-10,0),
(6,1,NULL,'Vollkornbrot','750 g, frisch gebacken',2.99,3.49,'P','brot vollkorn',-3,1),
(7,1,NULL,'Laugenbrezel','3 Stück',1.49,2.40,'P','brezel',-4,0),
(8,1,NULL,'Neue Filiale in der List','Wir feiern mit Ihnen!',0,0,'N','bäcker eröffnung',-1,1),
(9,1,NULL,'Franzbrötchen','Hamburger Art',1.20,1.60,'P','franzbrötchen zimt',-6,0),
(10,1,NULL,'Sonntagsbrötchen','Auch sonntags geöffnet',0,0,'N','sonntag brötchen',-2,0),
(11,2,NULL,'Pizza Margherita','Ø 32 cm, Steinofen',5.50,8.50,'P','pizza margherita italienisch',-3,2),
(12,2,NULL,'Pizza Salami','Ø 32 cm',6.50,9.50,'P','pizza salami',-3,1),
(13,2,NULL,'Pasta-Mittagstisch','Mo–Fr 11–15 Uhr',6.90,8.90,'P','pasta nudeln mittag',-8,0),
(14,2,NULL,'Tiramisu','Hausgemacht',3.50,4.50,'P','dessert tiramisu',-2,0),
(15,2,4,'Pizza-Lieferdienst startet','Jetzt auch in Linden',0,0,'N','pizza lieferung',2,1),
(16,3,NULL,'Winterjacke','Wasserdicht, Gr. S–XXL',79.00,129.00,'P','jacke winter mode',-5,2),
(17,3,NULL,'Jeans Slim Fit','Viele Farben',39.95,59.95,'P','jeans hose mode',-7,1),
(18,3,NULL,'Sneaker','Weiß, Gr. 36–46',49.00,69.00,'P','schuhe sneaker',-4,1),
(19,3,NULL,'Schal','Wolle, viele Farben',15.00,19.00,'P','schal accessoires',-9,0),
(20,3,NULL,'Modenschau am Samstag','Die neue Kollektion',0,0,'N','mode kollektion',-1,0),
(21,4,NULL,'Fernseher 55"','4K, Smart TV',399.00,599.00,'P','fernseher tv',-6,2),
(22,4,NULL,'Kopfhörer','Kabellos, Noise Cancelling',89.00,149.00,'P','kopfhörer musik',-3,1),
(23,4,NULL,'Kaffeevollautomat','Mit Milchschaum',299.00,399.00,'P','kaffee maschine',-9,0),
(24,4,NULL,'Smartphone','128 GB, Dual-SIM',199.00,249.00,'P','handy smartphone',-2,1),
(25,4,8,'Neueröffnung in Garbsen','Große Eröffnungsangebote',0,0,'N','eröffnung',-1,0),
(26,4,14,'Waschmaschine','8 kg, Energieklasse A',349.00,549.00,'P','waschmaschine',-2,0),
(27,5,NULL,'Vitamin C','60 Tabletten',4.95,7.95,'P','vitamine gesundheit',-4,0),
(28,5,NULL,'Sonnencreme LSF 50','200 ml',8.95,11.95,'P','sonnencreme',-5,0),
(29,5,NULL,'Grippeimpfung','Ohne Termin',0,0,'N','impfung gesundheit',-2,0),
(30,6,NULL,'Kinotag','Alle Filme, jeden Dienstag',6.00,10.00,'P','kino film',-1,1),
(31,6,NULL,'Popcorn-Menü','Popcorn und Getränk',5.90,7.90,'P','popcorn kino',-3,0),
(32,6,10,'Sneak Preview','Jeden Montag 22 Uhr',0,0,'N','kino sneak',-2,0),
(33,7,NULL,'Stadtfest am Maschsee','Am Wochenende',0,0,'N','maschsee fest',-1,1),
(34,7,NULL,'Weihnachtsmarkt eröffnet','In der Altstadt',0,0,'N','weihnachtsmarkt',-3,0),
(35,7,NULL,'Neue Radwege','In der Innenstadt',0,0,'N','fahrrad verkehr',-5,0),
(36,8,NULL,'Bluetooth-Lautsprecher','Versandkostenfrei',24.99,39.99,'P','lautsprecher musik online',-2,1),
(37,8,NULL,'Gutschein 20 €','Für alle Artikel',15.00,20.00,'P','gutschein online',-1,0),
(38,9,NULL,'Fahrrad 28 Zoll','Gebraucht, gut erhalten',120.00,0,'P','fahrrad gebraucht',-1,2);
UPDATE angebote SET Privat='P', Unschaerfe=500 WHERE ID=38;
UPDATE angebote SET Text='<p><b>Unsere Erdbeertorte</b></p><p>Mit frischen Erdbeeren und Sahne. Nur solange der Vorrat reicht.</p>' WHERE ID=3;

-- petrol: each station sells the three fuels (titles as Activity35Settings.Benzinarten)
INSERT INTO angebote(ID,KundenID,AdresseID,Titel,Untertitel,Preis,AlterPreis,Typ,Suchworte,Von,Bilder,PetrolStation)
SELECT 100+a.ID*3+f.n, a.KundenID, a.ID, f.t, k.Name1||' '||a.Strasse, f.p+(a.ID%5)*0.01, 0, 'B', 'tanken '||lower(f.t), -1, 0, 1
FROM kunden_adressen a JOIN kunden k ON k.ID=a.KundenID,
 (SELECT 0 n,'Super' t,1.759 p UNION ALL SELECT 1,'Super E10',1.699 UNION ALL SELECT 2,'Diesel',1.639) f
WHERE a.KundenID IN (10,11);

INSERT INTO kategorien VALUES (1,'Lebensmittel & Backwaren','A'),(2,'Mode & Schuhe','A'),(3,'Essen & Trinken','A'),
(4,'Technik & Elektro','A'),(5,'Gesundheit & Beauty','A'),(6,'Freizeit & Kultur','A'),(7,'Prospekte','P'),(556,'Neuigkeiten','N');
INSERT INTO angebote_seiten(AngebotID,KategorieID) VALUES (1,1),(2,1),(3,1),(6,1),(7,1),(9,1),(4,3),(5,3),(11,3),(12,3),(13,3),(14,3),(15,3),(31,3),
(16,2),(17,2),(18,2),(19,2),(21,4),(22,4),(23,4),(24,4),(26,4),(36,4),(37,4),(27,5),(28,5),(30,6),(31,6),(38,6),(18,7),(24,7),(23,7),
(8,556),(10,556),(15,556),(20,556),(25,556),(29,556),(32,556),(33,556),(34,556),(35,556);
UPDATE angebote_seiten SET Art=(SELECT Typ FROM kategorien WHERE ID=KategorieID);

-- (ID, Titel, Beschreibung, Ort, Lat, Lng, Zeit (hours), Likes, Dislikes)
INSERT INTO pins(ID,Titel,Beschreibung,Ort,Lat,Lng,Zeit,Likes,Dislikes) VALUES
(1,'Baustelle Kröpcke','Umleitung für Radfahrer bis Ende des Monats','Hannover-Mitte',52.3750,9.7390,-3,12,2),
(2,'Straßenmusik','Jazz-Trio vor der Oper','Opernplatz',52.3720,9.7410,-5,8,0),
(3,'Schlagloch','Tiefes Loch auf dem Radweg','Lister Meile',52.3870,9.7520,-20,4,1),
(4,'Flohmarkt','Jeden Samstag am Hohen Ufer','Hohes Ufer',52.3730,9.7300,-30,15,1),
(5,'Neues Café','Frisch eröffnet, leckerer Kuchen','Linden-Nord',52.3680,9.7150,-48,6,0),
(6,'Defekte Ampel','Fußgängerampel zeigt dauerhaft Rot','Aegidientorplatz',52.3700,9.7440,-2,3,0),
(7,'Sonnenuntergang','Schöner Blick über den Maschsee','Maschsee',52.3600,9.7410,-72,21,1),
(8,'Wochenmarkt','Frisches Obst und Gemüse','Lindener Marktplatz',52.3650,9.7230,-26,5,0),
(9,'Graffiti','Neues Kunstwerk an der Unterführung','Raschplatz',52.3790,9.7420,-10,9,3),
(10,'Laufstrecke','Schöne Runde durch die Eilenriede','Eilenriede',52.3800,9.7700,-96,11,0),
(11,'Spielplatz','Frisch renoviert','Südstadt',52.3580,9.7500,-120,7,1),
(12,'Herrenhäuser Gärten','Die Wasserspiele laufen wieder','Herrenhausen',52.3920,9.6980,-150,18,0);
INSERT INTO kommentare(PinID,Text,Zeit) VALUES
(1,'Seit heute ist die Spur wieder frei.',-1),(1,'Danke für den Hinweis!',-2),(1,'Fußgänger kommen gut vorbei.',-3),
(1,'Morgens ist es sehr voll.',-4),(1,'Die Umleitung ist gut ausgeschildert.',-5),(1,'Wie lange noch?',-6),(1,'Endlich wird da gebaut.',-7),
(2,'Sehr schön!',-4),(2,'Spielen die morgen auch?',-3),(3,'Ist gemeldet.',-10),(4,'Tolle Sachen dabei.',-25),(5,'Der Käsekuchen ist super.',-40),
(6,'Immer noch kaputt.',-1),(7,'Wunderschön.',-70),(8,'Gute Preise.',-20),(9,'Gefällt mir!',-8),(10,'Ich laufe da jeden Tag.',-90),
(11,'Die Rutsche ist toll.',-100),(12,'Sehenswert!',-140);
UPDATE angebote SET Von=strftime('%Y-%m-%dT%H:%M:00','now','localtime',Von||' days','-1 hours');
UPDATE pins SET Zeit=strftime('%Y-%m-%dT%H:%M:%S','now','localtime',Zeit||' hours');
UPDATE kommentare SET Zeit=strftime('%Y-%m-%dT%H:%M:%S','now','localtime',Zeit||' hours');
INSERT INTO geraete(AppID,PushID,Filialen,Anbieter,Zeit) VALUES ('demo-1','','1,6','7',strftime('%Y-%m-%dT%H:%M:%S','now','localtime'));
