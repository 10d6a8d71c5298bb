create table Users (Uid integer primary key autoincrement, Nick nvarchar(50) collate nocase, Password nvarchar(50),
  FirstName nvarchar(50), LastName nvarchar(50), EMail nvarchar(100), Country nvarchar(50), City nvarchar(50),
  Birth datetime collate DATUM, Gender nvarchar(5));
create table Messages (MsgId integer primary key autoincrement, FromUid int, ToUid int, Subject nvarchar(100),
  TimeSent datetime collate DATUM, Message ntext, AlreadyRead nvarchar(5));
create table Challenges (Chid integer primary key autoincrement, Challenger int, Challenged int, Message ntext,
  TimeSent datetime collate DATUM, AlreadyRead nvarchar(5));
create table Notifications (Nid integer primary key autoincrement, ToPlayer int, Sent datetime collate DATUM,
  Text ntext, Link nvarchar(200));
create table Games (Gid integer primary key autoincrement, WhiteID int, BlackID int, Result int, StateFlag int,
  TurnsWODeath int, WhiteKingMoved int, BlackKingMoved int, State nchar(128));
create table Turns (Gid int, Number int, Chessman nchar(1), Taken nchar(1), Sx int, Sy int, Cx int, Cy int,
  TimeOfTurn datetime collate DATUM);
create table DrawOffers (OfferingPlayer int, Gid int);
