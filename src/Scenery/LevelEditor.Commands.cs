/*
 * Parses editor command strings of the form key=value, sometimes key=value=argument, and changes
 * the editor's state to match. The key is compared against entries from Resources.StringTable, and
 * each branch acts on the shared fields of this partial class. A mode-switch key changes
 * currentMode, and on entering some modes it fills collections from route data text, splitting on
 * '|', '\n', '/' and ':'. Other keys select tools, filters and brush states, edit the selected
 * rail node, anchor, cluster, annotation or crossing, and rebuild panel markup. Several branches
 * call ProcessCommand again with another command first, so that the matching mode is active.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Scenery {
internal partial class LevelEditor {
/// <summary>
/// The caller must supply parts[1] for every key, and parts[2] for the sub-commands that read an id
/// or index. No length check is made before indexing. applySelection only gates the
/// ApplyModelSelection and ApplyPropSelection calls made when Save or Close mode is entered. The
/// recursive mode switches at the GetString533 and GetString534 keys pass false, because they have
/// already applied the selection themselves. commitCaret decides whether a pending caret edit is
/// committed before the new command runs.
/// </summary>
public void ProcessCommand(string command,bool applySelection=true,bool commitCaret=true)
{
this.ResetButtonTimers();
// lastCell is non-zero while a crossing field is being typed, and caretVisible is set while a
// cluster pattern is being typed. Either one resets headerText to the Text48 table entry on the
// very next command.
if(lastCell>0||caretVisible)headerText=Resources.StringTable.Text48();
if(commitCaret&&caretVisible)
{
// This commits a caret edit by recomputing the RouteCost of the anchor at primaryOffset from its
// id. caretVisible is then cleared, so the same edit is not committed twice.
anchors3[(int)primaryOffset].RouteCost=this.MeasureRouteCost((short)anchors3[(int)primaryOffset].Id);
caretVisible=false;
}
// The typing target is dropped for every command. It therefore lasts only until the next command
// arrives, and the branches that start typing set it again.
lastCell=0;
// Only '=' separates the parts. parts[0] selects the branch below, parts[1] the sub-command or
// value, and parts[2], where used, carries an id, an index or a number.
string[] parts=command.Split(new char[]{'='});
EditMode mode;
// This is the mode-switch key. The terrain hover slot and LOD index are cleared before the target
// mode is worked out.
if(parts[0]==Resources.StringTable.Text404()){
terrain.HoveredSlot=-1;
terrain.LodIndex=-1;
mode=currentMode;
// Values that match an EditMode member name, ignoring case, parse directly. The alias chain on the
// next line then sets mode for the table strings it recognises.
Enum.TryParse<EditMode>(parts[1],true,out mode);
if(parts[1]==Resources.StringTable.LookupString1522())mode=EditMode.Select;else if(parts[1]==Resources.StringTable.LookupString1523())mode=EditMode.Save;else if(parts[1]==Resources.StringTable.LookupString1524())mode=EditMode.Reset;else if(parts[1]==Resources.StringTable.LookupString1525())mode=EditMode.Attachments;else if(parts[1]==Resources.StringTable.LookupString1526())mode=EditMode.Reload;else if(parts[1]==Resources.StringTable.LookupString1527())mode=EditMode.Volumes;else if(parts[1]==Resources.StringTable.LookupString1528())mode=EditMode.Close;else if(parts[1]==Resources.StringTable.LookupString1529())mode=EditMode.Bounds;else if(parts[1]==Resources.StringTable.LookupString1530())mode=EditMode.LoadObjects;
// The branch bodies run only when the mode actually changes. Re-sending the current mode reloads
// nothing and only reaches the assignment at the end of this block.
if(!(mode==currentMode)){
if(mode==EditMode.Save){
columnIndex=0;
// In Save mode the model selection is applied only when the caller asked for it. The GetString533
// key applies it itself and then switches with applySelection false.
if(applySelection)this.ApplyModelSelection(false);
}else
if(mode==EditMode.Select)this.ArrangeLabelLine(Resources.StringTable.GetString529());else
if(mode==EditMode.LoadTrack){
columnIndex=0;
this.SetToggleState(2,true);
// hasQueuedChanges works as a load-once flag. The rail data is read and parsed only the first time
// LoadTrack mode is entered, and later entries keep the existing railNodes.
if(!hasQueuedChanges){
hasQueuedChanges=true;
railNodes.Clear();
// Occurrences of GetString528 are removed from the data, which is then split into '|' records and
// '/' fields. Field 0 is the id, 1 the next id, 2 the X coordinate and 4 the Z coordinate, while
// field 3 is not read. Field 5 is the heading, field 6 the speed limit, and fields from 7 on are
// optional key:value options. A record equal to Text48 is skipped.
string data=this.LoadRouteData(Resources.StringTable.LookupString1531());data=data.Replace(Resources.StringTable.GetString528(),Resources.StringTable.Text48());string[] records=data.Split(new char[]{'|'});foreach(string record in records){if(record!=Resources.StringTable.Text48()){string[] fields=record.Split(new char[]{'/'});Obstacle node=new Obstacle();node.Id=Convert.ToInt16(fields[0]);
// Y is not stored in the record. It is taken from the terrain height at the X/Z position.
node.NextId=Convert.ToInt16(fields[1]);node.Position=new Vector3((float)Convert.ToInt32(fields[2]),0,(float)Convert.ToInt32(fields[4]));node.Position.Y=this.GetHeightAt(node.Position,true);
node.Heading=Convert.ToSingle(fields[5]);node.SpeedLimit=Convert.ToUInt16(fields[6]);node.LinkedId=-1;node.LinkedCount=0;node.Interval=0;node.StopId=-1;
// The link, stop, signal and crossing ids default to -1, meaning unset, and Level, Interval and
// LinkedCount default to 0. Only fields beyond the seventh can change these defaults.
node.StopIndex=-1;node.SignalId=-1;node.CrossingId=-1;node.Level=0;node.Tag=Resources.StringTable.Text48();node.IsTerminal=false;if(fields.Count()-7>0){int index=7;
for(;index<fields.Count();index++){string[] option=fields[index].Split(new char[]{':'});if(option[0]==Resources.StringTable.Text404()){
// The Text404 option carries two values, the linked id and a linked count, as in key:id:count.
node.LinkedId=System.Convert.ToInt16(option[1]);node.LinkedCount=System.Convert.ToInt16(option[2]);
}else if(option[0]==Resources.StringTable.Text94()){
// The Text94 option has no value of its own. It marks the node with Interval -1, which the numeric
// GetString529 option cannot produce from a plain count.
node.Interval=-1;
}else if(option[0]==Resources.StringTable.GetString529()){
node.Interval=Convert.ToInt16(option[1]);
}else if(option[0]==Resources.StringTable.GetString530()){
node.StopId=Convert.ToUInt16(option[1]);
// The stop option may carry a second number, the stop index. It is read only when the option
// splits into exactly three parts.
if(option.Count()==3)node.StopIndex=Convert.ToUInt16(option[2]);
}else if(option[0]==Resources.StringTable.GetString531()){
node.SignalId=Convert.ToUInt16(option[1]);
}else if(option[0]==Resources.StringTable.GetString532()){
node.CrossingId=Convert.ToUInt16(option[1]);
}else if(option[0]==Resources.StringTable.GetString533()){
// The three level options set Level to 1, 2 or 3. A node with none of them keeps Level 0.
node.Level=1;
}else if(option[0]==Resources.StringTable.GetString534()){
node.Level=2;
}else if(option[0]==Resources.StringTable.GetString535()){
node.Level=3;
}
else
if(option[0]==Resources.StringTable.GetString536())node.Tag=option[1];
// This test is not part of the else chain above, so every option is checked against GetString537.
// IsTerminal becomes true only when the option's value equals Text94.
if(option[0]==Resources.StringTable.GetString537())node.IsTerminal=option[1]==Resources.StringTable.Text94();}}
railNodes.Add(node);
}
}
// Distances are updated once, after all records are added, and only when the data was actually
// loaded.
this.UpdateNodeDistances(2,new Vector3(0f),0,0f);
}this.ArrangeLabelLine(Resources.StringTable.GetString530());
}else
if(mode==EditMode.Close){
columnIndex=0;
if(applySelection)this.ApplyPropSelection(false);
}else
if(mode==EditMode.LoadObjects){
// Crossings are parsed only while the cameras list is empty. Re-entering the mode later skips the
// parsing but still runs the info text and toggle calls after the loop.
if(cameras.Count()==0){string data=this.LoadRouteData(Resources.StringTable.LookupString1532());
data=data.Replace(Resources.StringTable.Text342(),Resources.StringTable.Text48());string[] lines=data.Split(new char[]{'\n'});
// A line counts as numbered when it begins with one to three digits followed directly by '/'. For
// example, "12/..." passes the second test because line[2] is '/'. Numbered lines and named lines
// use different field layouts.
foreach(string line in lines){if(line==Resources.StringTable.Text48())continue;string[] fields=line.Split(new char[]{'/'});bool numbered=false;if(char.IsNumber(line[0])&&line[1]=='/')numbered=true;else
if(char.IsNumber(line[0])&&char.IsNumber(line[1])&&line[2]=='/')numbered=true;else
if(char.IsNumber(line[0])&&char.IsNumber(line[1])&&char.IsNumber(line[2])&&line[3]=='/')numbered=true;
if(numbered){
// In the numbered layout, Start.X and Start.Y hold the raw values of fields 1 and 11 rather than a
// terrain point. Later commands keep this use: they resample Start.X from heights and add to
// Start.Y.
Crossing item=new Crossing();item.Number=Convert.ToUInt16(fields[0]);item.Start.X=Convert.ToInt16(fields[1]);item.Start.Y=Convert.ToInt16(fields[11]);
item.Enabled=fields[2]==Resources.StringTable.Text94();item.Width=Convert.ToUInt16(fields[3]);item.Length=Convert.ToUInt16(fields[4]);item.Name=fields[5];
item.Model=fields[6];item.Corner=new Vector3((float)Convert.ToInt32(fields[7]),0,(float)Convert.ToInt32(fields[8]));
item.Handle=new Vector3((float)Convert.ToInt32(fields[9]),0,(float)Convert.ToInt32(fields[10]));item.Corner.Y=this.GetHeightAt(item.Corner,true);item.Handle.Y=this.GetHeightAt(item.Handle,true);
// Numbered crossings get Kind 2, and SearchName is the name passed through StripDiacritics. This
// matches how the named layout below fills its crossings.
item.Note=fields[13];item.Kind=2;item.SearchName=this.StripDiacritics(item.Name);item.Variant=Convert.ToUInt16(fields[12]);cameras.Add(item);
}else
{Crossing item=new Crossing();item.Name=fields[0];item.Start=new Vector3((float)Convert.ToInt32(fields[1]),0,(float)Convert.ToInt32(fields[2]));item.End=new Vector3((float)Convert.ToInt32(fields[3]),0,(float)Convert.ToInt32(fields[4]));
item.Corner=new Vector3((float)Convert.ToInt32(fields[7]),0,(float)Convert.ToInt32(fields[8]));item.Handle=new Vector3((float)Convert.ToInt32(fields[9]),0,(float)Convert.ToInt32(fields[10]));item.Start.Y=this.GetHeightAt(item.Start,true);
// For named crossings all four points take their Y from the terrain. Numbered crossings take
// terrain heights only for the corner and the handle.
item.End.Y=this.GetHeightAt(item.End,true);item.Corner.Y=this.GetHeightAt(item.Corner,true);item.Handle.Y=this.GetHeightAt(item.Handle,true);item.Number=Convert.ToUInt16(fields[11]);
item.Model=fields[6];item.Length=Convert.ToUInt16(fields[13]);item.Width=Convert.ToUInt16(fields[5]);item.Enabled=fields[12]==Resources.StringTable.Text94();
item.Note=fields[15];item.Kind=0;item.SearchName=this.StripDiacritics(item.Name);item.Variant=Convert.ToUInt16(fields[14]);
cameras.Add(item);}}}columnIndex=0;
// These calls run on every entry into LoadObjects mode, whether or not crossings were just parsed.
this.BuildInfoText();this.SetToggleState(11,true);this.ArrangeLabelLine(Resources.StringTable.GetString533());
}else
if(mode==EditMode.Reset){
// Reset clears every selection index to -1 and returns the tool to CameraMode.Mode0. It loads
// nothing.
selectedIndex=-1;focusedIndex=-1;selectedIndices[0]=-1;selectedIndices[1]=-1;currentTool=CameraMode.Mode0;
}else
if(mode==EditMode.LoadDecor){
// Unlike the rail and crossing loaders, LoadDecor clears sensors and re-reads the beacon data
// every time the mode is entered.
currentLineIndex=0;columnIndex=0;
sensors.Clear();
string data=this.LoadRouteData(Resources.StringTable.LookupString1533());
data=data.Replace(Resources.StringTable.GetString528(),Resources.StringTable.Text48());string[] records=data.Split(new char[]{'|'});foreach(string record in records){
if(record!=Resources.StringTable.Text48()){
string[] fields=record.Split(new char[]{'/'});
// A record needs at least two fields to become a beacon. The layout is x/z/angle, then an optional
// model index, then an optional fifth field.
if(fields.Count()>1){
Beacon beacon=new Beacon();beacon.Position=new Vector3((float)Convert.ToInt32(fields[0]),0,(float)Convert.ToInt32(fields[1]));
beacon.Position.Y=this.GetHeightAt(beacon.Position,true);beacon.Angle=Convert.ToInt32(fields[2]);beacon.ModelIndex=-1;
// The beacon starts with a yaw of Angle. GetSlope then adjusts that rotation to the terrain at the
// beacon's position. The transform is the rotation multiplied by the translation, so the model is
// rotated about its own origin before being moved into place.
Vector3 rotation=new Vector3(0f,beacon.Angle,0f);rotation=cameraController.GetSlope(beacon.Position,rotation);beacon.Transform=global::Simulation2.GeometryUtil.EulerRotationOrdered(rotation,true)*Matrix.CreateTranslation(beacon.Position);
if(!(fields.Count()<4))
{
// ModelIndex stays -1 when the record has fewer than four fields, or when field 3 equals Text48.
if(fields[3]!=Resources.StringTable.Text48())
beacon.ModelIndex=Convert.ToInt16(fields[3]);
}
// IsFlagged depends only on the record having exactly five fields. The content of the fifth field
// is not read.
if(fields.Count()==5)beacon.IsFlagged=true;sensors.Add(beacon);
}
}
}
}else
if(mode==EditMode.LoadWaypoints){
// springs is cleared and reloaded on every entry into this mode. Each record holds eight fields:
// id, group, start X, start Z, end X, end Z, and position X and Z.
springs.Clear();

columnIndex=0;
string data=this.LoadRouteData(Resources.StringTable.LookupString1534());
data=data.Replace(Resources.StringTable.GetString528(),Resources.StringTable.Text48());string[] records=data.Split(new char[]{'|'});foreach(string record in records){if(record!=Resources.StringTable.Text48()){string[] fields=record.Split(new char[]{'/'});
BoundsItem item=new BoundsItem();item.Id=Convert.ToInt16(fields[0]);item.Group=Convert.ToInt16(fields[1]);item.StartX=Convert.ToInt16(fields[2]);item.StartZ=Convert.ToInt16(fields[3]);
// The position's Y stays 0. Unlike the other loaders, this one takes no terrain height.
item.EndX=Convert.ToInt16(fields[4]);item.EndZ=Convert.ToInt16(fields[5]);item.Position=new Vector3((float)Convert.ToInt32(fields[6]),0,(float)Convert.ToInt32(fields[7]));
// bonusCount mirrors the number of loaded items, and score is reset to -1.
springs.Add(item);}}bonusCount=springs.Count;score=-1;
}else
if(mode==EditMode.Undo){
// Undo resets the line index and calls LoadModel. Redo only resets the line index.
currentLineIndex=0;LoadModel();
}else
if(mode==EditMode.Redo){
currentLineIndex=0;
}else
if(mode==EditMode.LoadZones){
// Zones use the opposite separators to most other loaders. Records are separated by '/' and fields
// by ':', and Text342 occurrences are removed before splitting.
currentLineIndex=0;lightDirection=Vector3.Zero;
lights.Clear();string data=this.LoadRouteData(Resources.StringTable.LookupString1535());
data=data.Replace(Resources.StringTable.Text342(),Resources.StringTable.Text48());string[] records=data.Split(new char[]{'/'});
foreach(string record in records){
if(record!=Resources.StringTable.Text48()){
string[] fields=record.Split(new char[]{':'});
PointMarker marker=new PointMarker();
marker.Id=Convert.ToInt16(fields[0]);marker.Position=new Vector3((float)Convert.ToInt32(fields[1]),0,(float)Convert.ToInt32(fields[2]));
// Y starts at 0, so the marker ends up 20 units above the terrain. For example, ground at 300
// gives Y = 320.
marker.Position.Y+=this.GetHeightAt(marker.Position,true)+20f;
// IsFlagged is set only when a sixth field exists. It is true when that field equals Text94.
marker.Angle=Convert.ToSingle(fields[3]);marker.Kind=Convert.ToInt16(fields[4]);if(!(fields.Count()<6))
marker.IsFlagged=fields[5]==Resources.StringTable.Text94();lights.Add(marker);
}
}
this.ArrangeLabelLine(Resources.StringTable.GetString531());
}
else
if(mode==EditMode.Cancel)
this.ArrangeLabelLine(Resources.StringTable.GetString535());
else
if(mode==EditMode.LoadLinks){if(anchors3.Count()==0){
string data=this.LoadRouteData(Resources.StringTable.LookupString1536());
string[] lines=data.Split(new char[]{'\n'});
foreach(string line in lines){
if(line!=Resources.StringTable.Text48()){
string[] fields=line.Split(new char[]{'/'});
if(fields[0]==Resources.StringTable.Text392()){
Anchor2 anchor= new Anchor2();
anchor.Id=Convert.ToUInt16(fields[1]);
anchor.Level=Convert.ToUInt16(fields[2]);
anchor.StartHour=Convert.ToUInt16(fields[3]);
anchor.EndHour=Convert.ToUInt16(fields[4]);
anchor.RouteCost=Convert.ToUInt16(fields[5]);
anchor.Name=fields[6];
// The active flag and four link ids are present only when the line has more than eight fields.
// Reading field 11 then needs twelve fields. Fields 8 to 11 fill LinkA, LinkC, LinkB and LinkD, in
// that order.
if(fields.Length>8)
{
anchor.IsActive=fields[7]==Resources.StringTable.Text94();
anchor.LinkA=Convert.ToInt16(fields[8]);
anchor.LinkC=Convert.ToInt16(fields[9]);
anchor.LinkB=Convert.ToInt16(fields[10]);
anchor.LinkD=Convert.ToInt16(fields[11]);
}
else
{
// Short anchor lines get no links, with all four links set to -1, and are inactive.
anchor.IsActive=false;anchor.LinkA=-1;anchor.LinkC=-1;anchor.LinkB=-1;anchor.LinkD=-1;}
anchors3.Add(anchor);
}
else
if(fields[0]==Resources.StringTable.LookupString1537())
{
// In a block record, field 4 is X, field 5 the height and field 6 Z. Fields 7 and 8 are the
// rotation's X and Y, and field 9 the style. The position's Y comes from
// cameraController.GetHeightAt, not from this class's GetHeightAt.
Block block=new Block();block.AnchorId=Convert.ToUInt16(fields[1]);
block.ClusterId=Convert.ToInt16(fields[2]);
block.Kind=Convert.ToUInt16(fields[3]);
block.Position=new Vector3(Convert.ToSingle(fields[4]),0,Convert.ToSingle(fields[6]));
block.Position.Y=cameraController.GetHeightAt(block.Position,true);
block.Height=Convert.ToSingle(fields[5]);
block.Rotation=new Vector3(Convert.ToSingle(fields[7]),Convert.ToSingle(fields[8]),0);
block.Style=Convert.ToUInt16(fields[9]);
block.State=0;
blocks.Add(block);
}
else
if(fields[0]==Resources.StringTable.LookupString1538())
{Cluster cluster=new Cluster();
cluster.Id=Convert.ToUInt16(fields[1]);
cluster.AnchorId=Convert.ToUInt16(fields[2]);
cluster.Pattern=fields[3];
cluster.Title=fields[4];
clusters.Add(cluster);
}
else
if(fields[0]==Resources.StringTable.Text182()){
// Text342 occurrences are stripped from the fourth text field only, before the annotation is
// filled.
fields[9]=fields[9].Replace(Resources.StringTable.Text342(),Resources.StringTable.Text48());
Annotation annotation=new Annotation();annotation.AnchorId=Convert.ToUInt16(fields[1]);
annotation.Kind=Convert.ToUInt16(fields[2]);annotation.TargetId=Convert.ToInt16(fields[3]);annotation.TargetSubId=Convert.ToInt16(fields[4]);
annotation.Number=Convert.ToUInt16(fields[5]);annotation.FirstText=fields[6];annotation.SecondText=fields[7];annotation.ThirdText=fields[8];annotation.FourthText=fields[9];
// A kind 4 annotation needs exactly thirteen fields, because its position and radius come from
// fields 10 to 12. A kind 4 line of any other length is loaded as kind 0.
if(annotation.Kind==4)
{
if(fields.Length==13)
{
annotation.Position=new Vector3((float)Convert.ToInt32(fields[10]),0,(float)Convert.ToInt32(fields[11]));
annotation.Position.Y=cameraController.GetHeightAt(annotation.Position,true);annotation.Radius=Convert.ToSingle(fields[12]);}
else
annotation.Kind=0;
}
annotations.Add(annotation);}
}
}}
// These steps run on every entry into LoadLinks, even when the data was already loaded.
// fieldValues[4] is cleared, which drops the rail node selection used by the GetString535 key.
this.ArrangeLabelLine(Resources.StringTable.GetString534());
this.SetToggleState(4,true);
this.Recalculate();
fieldValues[4]=Resources.StringTable.Text48();
}
else
if(mode==EditMode.Reload){
this.ArrangeLabelLine(Resources.StringTable.LookupString1423());
// Reload and Bounds both clear the selection. Bounds also returns the brush step to Navigate.
selectedIndex=-1;focusedIndex=-1;selectedIndices[0]=-1;selectedIndices[1]=-1;
}
else
if(mode==EditMode.Bounds){
this.ArrangeLabelLine(Resources.StringTable.LookupString1539());
currentStep=BrushMode.Navigate;
selectedIndex=-1;focusedIndex=-1;
}
}
// The assignment comes after the branches, so the code above still sees the previous mode. It runs
// even when the mode did not change.
currentMode=mode;
}
else
if(parts[0]==Resources.StringTable.GetString529())
this.SetToggleState(Convert.ToInt16(parts[1]),true);
else
if(parts[0]==Resources.StringTable.GetString530()){
// Text404 computes a move target from the panel with Id 0. If no such panel exists, offset stays
// at zero. For example, a panel at (100,100) gives an origin of (105,130). An anchor at (155,180)
// then gives (50,50), scaled by 481 to (24050,24050), minus the constant, which gives
// (-98394,-69996). Offset's Y becomes the target's Z.
if(parts[1]==Resources.StringTable.Text404()){
Vector2 offset=new Vector2(0f);
foreach(Panel panel in panels){
if(panel.Id==0){
offset=panel.Position;break;}
}
offset.X+=5f;offset.Y+=30f;offset=anchor-offset;offset*=481f;offset-=new Vector2(122444,94046);
scene.Camera.editor_nastavitPresunPozice=new Vector3(offset.X,0,offset.Y);
}else
if(parts[1]==Resources.StringTable.Text94()&&activeIndex==0)
activeIndex=1;else
if(parts[1]==Resources.StringTable.GetString529()&&activeIndex==0)
activeIndex=2;else
if(parts[1]==Resources.StringTable.GetString530()&&activeIndex==0)
activeIndex=3;else
if(parts[1]==Resources.StringTable.GetString531()&&activeIndex==0)
activeIndex=4;else
if(parts[1]==Resources.StringTable.GetString532()&&activeIndex==0)
activeIndex=5;else
if(parts[1]==Resources.StringTable.GetString533()&&activeIndex==0)
activeIndex=6;else
if(parts[1]==Resources.StringTable.GetString534()&&activeIndex==0)
activeIndex=7;else
if(parts[1]==Resources.StringTable.GetString535()&&activeIndex==0)
activeIndex=8;else
if(parts[1]==Resources.StringTable.LookupString1544()&&activeIndex==0)
activeIndex=13;else
if(parts[1]==Resources.StringTable.GetString536())
{brushScale.X=0f;brushScale.Y=0f;brushScale.Z=0f;scene.Camera.editor_vyskaKurzorupevna=0f;}else
if(parts[1]==Resources.StringTable.GetString537())scene.Camera.editor_nastavitRotaceKamery=brushScale.Y;else
if(parts[1]==Resources.StringTable.LookupString1540()&&activeIndex==0){
activeIndex=11;}else
if(parts[1]==Resources.StringTable.LookupString1541()&&activeIndex==0)
activeIndex=12;else
if(parts[1]==Resources.StringTable.LookupString1423()&&activeIndex==0)
activeIndex=15;else
if(parts[1]==Resources.StringTable.LookupString1539()&&activeIndex==0)
activeIndex=16;else
if(parts[1]==Resources.StringTable.LookupString1346()&&activeIndex==0)
activeIndex=17;else
if(parts[1]==Resources.StringTable.LookupString1542()&&activeIndex==0){
// currentMode is set directly here. The mode-switch branch is bypassed, so none of its loaders or
// selection resets run. Only the theme toggle differs between this value and the next.
this.ArrangeLabelLine(Resources.StringTable.Text94());
currentMode=EditMode.Volumes;
currentTheme=ChunkToggle.Toggle0;
}else
if(parts[1]==Resources.StringTable.LookupString1543()&&activeIndex==0){
this.ArrangeLabelLine(Resources.StringTable.Text94());
currentMode=EditMode.Volumes;
currentTheme=ChunkToggle.Toggle1;
}
}
else
if(parts[0]==Resources.StringTable.GetString533())
{logLimit=Convert.ToUInt16(parts[1]);
this.ApplyModelSelection(true);
if(currentMode!=EditMode.Save)
this.ProcessCommand(Resources.StringTable.LookupString889(),false,true);
}
else
if(parts[0]==Resources.StringTable.GetString534())
{channelStep=Convert.ToUInt16(parts[1]);
this.ApplyPropSelection(true);
if(currentMode!=EditMode.Close)this.ProcessCommand(Resources.StringTable.LookupString891(),false,true);
}
else
if(parts[0]==Resources.StringTable.GetString532()){
// Each value sets rowIndex and the label of button 16 together, so the two stay matched. The last
// value maps to row 0.
if(parts[1]==Resources.StringTable.Text404()){
rowIndex=1;this.SetButtonText(16,Resources.StringTable.LookupString851());
}else
if(parts[1]==Resources.StringTable.Text94()){
rowIndex=2;this.SetButtonText(16,Resources.StringTable.LookupString853());
}else
if(parts[1]==Resources.StringTable.GetString529()){
rowIndex=3;this.SetButtonText(16,Resources.StringTable.LookupString855());
}else
if(parts[1]==Resources.StringTable.GetString530()){
rowIndex=4;this.SetButtonText(16,Resources.StringTable.LookupString857());
}else
if(parts[1]==Resources.StringTable.GetString531()){
rowIndex=5;this.SetButtonText(16,Resources.StringTable.LookupString859());
}else
if(parts[1]==Resources.StringTable.GetString532()){
rowIndex=6;this.SetButtonText(16,Resources.StringTable.LookupString861());
}else
if(parts[1]==Resources.StringTable.GetString533()){
rowIndex=7;this.SetButtonText(16,Resources.StringTable.LookupString863());
}else
if(parts[1]==Resources.StringTable.GetString534()){
rowIndex=0;this.SetButtonText(16,Resources.StringTable.LookupString865());
}
}
else
if(parts[0]==Resources.StringTable.GetString535()){
// Everything under this key edits the current selection. Recalculate runs first, and the rail node
// part runs only when a node id is held in fieldValues[4] or the mode is Cancel.
this.Recalculate();
if(fieldValues[4]!=Resources.StringTable.Text48()||currentMode==EditMode.Cancel){
// The node is found by its Id, not by its position in the list. Only the first match is edited.
for(int i=0;i<railNodes.Count();i++){Obstacle node=railNodes[i];
if(node.Id==Convert.ToInt16(fieldValues[4])){
if(parts[1]==Resources.StringTable.Text404()&&node.SpeedLimit>10){Obstacle target=node;target.SpeedLimit=target.SpeedLimit-5;
}else
if(parts[1]==Resources.StringTable.Text94()&&node.SpeedLimit<160){Obstacle target=node;target.SpeedLimit=target.SpeedLimit+5;
}else
if(parts[1]==Resources.StringTable.GetString529()){selectedPosition=terrain.FindNearestSection(scene.Camera.editor_poziceKurzoru,(ushort)0);node.StopId=(int)selectedPosition.Y;selectedPosition.Y=this.GetHeightAt(selectedPosition,true);}else
if(parts[1]==Resources.StringTable.GetString530()){selectedPosition=Vector3.Zero;node.StopId=-1;node.StopIndex=-1;}else
if(parts[1]==Resources.StringTable.GetString531()&&node.Level>0){Obstacle target=node;target.Level-=1;}else
if(parts[1]==Resources.StringTable.GetString532()&&node.Level<3){Obstacle target=node;target.Level+=1;}else
if(parts[1]==Resources.StringTable.GetString533()&&node.Interval>1){Obstacle target=node;target.Interval-=1;}else
if(parts[1]==Resources.StringTable.GetString534()&&node.Interval<20){Obstacle target=node;target.Interval+=1;}else
if(parts[1]==Resources.StringTable.GetString535())node.Interval=-1;else
if(parts[1]==Resources.StringTable.GetString536())node.Interval=0;else
if(parts[1]==Resources.StringTable.GetString537()&&node.LinkedCount>1){Obstacle target=node;target.LinkedCount-=1;}else
if(parts[1]==Resources.StringTable.LookupString1540()&&node.LinkedCount<20){Obstacle target=node;target.LinkedCount+=1;}else
if(parts[1]==Resources.StringTable.LookupString1541()){node.LinkedCount=0;node.LinkedId=0;}else
if(parts[1]==Resources.StringTable.LookupString1544()){selectedPosition=terrain.FindNearestBeacon(scene.Camera.editor_poziceKurzoru);node.SignalId=(int)selectedPosition.Y;selectedPosition.Y=this.GetHeightAt(selectedPosition,true);}else
if(parts[1]==Resources.StringTable.LookupString1423()){selectedPosition=Vector3.Zero;node.SignalId=-1;}else
if(parts[1]==Resources.StringTable.LookupString1539()){selectedPosition=terrain.FindNearestSection(scene.Camera.editor_poziceKurzoru,0);node.CrossingId=(int)selectedPosition.Y;selectedPosition.Y=this.GetHeightAt(selectedPosition,true);}else
if(parts[1]==Resources.StringTable.LookupString1346()){selectedPosition=Vector3.Zero;node.CrossingId=-1;}railNodes[i]=node;
break;}}

if(fieldValues[16]!=Resources.StringTable.Text48()){for(int j=0;j<anchors2.Count();j++){
Anchor anchor=anchors2[j];if(anchor.Id==Convert.ToInt16(fieldValues[16])){if(parts[1]==Resources.StringTable.LookupString1542()){if(anchor.Level>0){Anchor target=anchor;target.Level-=1;}
}else
if(parts[1]==Resources.StringTable.LookupString1543()){if(anchor.Level<5){Anchor target=anchor;target.Level+=1;}}else
if(parts[1]==Resources.StringTable.LookupString1545()){if(gravityStrength>118.08f){gravityStrength-=19.68f;}}else
if(parts[1]==Resources.StringTable.LookupString1546()){if(gravityStrength<236.16f){gravityStrength+=19.68f;}
}else
if(parts[1]==Resources.StringTable.LookupString1547()){anchor.Target=this.MoveCursorToNearestPoint();anchor.Position=scene.Camera.editor_poziceKurzoru;anchor.Position.Y+=scene.Camera.editor_vyskaKurzorupevna;brushScale=anchor.Target;}else
if(parts[1]==Resources.StringTable.LookupString1548())anchor.LinkedId=-1;
anchors2[j]=anchor;}}}
// While firstRecord is 0, the LookupString1547 value also moves the cursor to the nearest point
// when no anchor matches.
if(firstRecord==0){
if(parts[1]==Resources.StringTable.LookupString1547()){
brushScale=this.MoveCursorToNearestPoint();
}
}
}
// The sub-commands from here to the end of this key run whatever the rail node and anchor
// selection is. Most of them act on the anchor at primaryOffset in anchors3.
if(parts[1]==Resources.StringTable.LookupString1549()){
// This picks the closest anchor within 1500 units of the cursor, measuring in 3D. primaryOffset
// stays -1 and a message is shown when none is that close. Otherwise the cursor jumps onto the
// anchor and the sort state becomes Focused.
primaryOffset=-1;selectedIndex=-1;float bestDistance=1500f;short k=0;for(;k<anchors3.Count();k++){Anchor2 anchor=anchors3[(int)k];float distance=Vector3.Distance(scene.Camera.editor_poziceKurzoru,anchor.Position);
if(distance<bestDistance){primaryOffset=k;bestDistance=distance;}}if(primaryOffset==-1)this.AddTextEntry(Resources.StringTable.LookupString1550());else{
scene.Camera.editor_poziceKurzoru=anchors3[(int)primaryOffset].Position;
currentSort=Option.Focused;
}
}
else
if(parts[1]==Resources.StringTable.LookupString1551()){
short maxId=-1;
for(int i=0;i<anchors3.Count();i++)
{
Anchor2 anchor=anchors3[i];
if(anchor.Id>maxId)maxId=(short)anchor.Id;
}
// The new id is one above the highest existing id. With anchors 3 and 7 it is 8, and with no
// anchors it is 0, because maxId starts at -1. The new anchor is active from hour 6 to hour 22 at
// level 1, and becomes the selection.
short lastId=maxId;maxId=(short)(lastId+1);Anchor2 created=new Anchor2();created.Id=(ushort)maxId;created.Name=Resources.StringTable.LookupString1552()+maxId;created.Position=scene.Camera.editor_poziceKurzoru;
created.Position.Y+=scene.Camera.editor_vyskaKurzorupevna;created.RouteCost=0;created.StartHour=6;created.EndHour=22;created.Level=1;
anchors3.Add(created);primaryOffset=(short)(anchors3.Count-1);
this.AddTextEntry(Resources.StringTable.LookupString1553()+maxId+Resources.StringTable.LookupString1554());
}
else
if(parts[1]==Resources.StringTable.LookupString1555()){
if(primaryOffset>-1){
// Deleting an anchor also removes every block, cluster and annotation that carries its AnchorId.
// Each loop runs backwards so that RemoveAt does not skip the element that shifts into the freed
// slot.
for(int i=blocks.Count-1;i>=0;i--)
{
Block block=blocks[i];if(block.AnchorId==anchors3[(int)primaryOffset].Id)blocks.RemoveAt(i);
}
for(int j=clusters.Count-1;j>=0;j--)
{
Cluster cluster=clusters[j];if(cluster.AnchorId==anchors3[(int)primaryOffset].Id)clusters.RemoveAt(j);
}
for(int k=annotations.Count-1;k>=0;k--)
{
Annotation annotation=annotations[k];if(annotation.AnchorId==anchors3[(int)primaryOffset].Id)annotations.RemoveAt(k);
}
// The anchor is removed last, after its dependents, because the loops above read its Id through
// primaryOffset.
anchors3.RemoveAt((int)primaryOffset);this.AddTextEntry(Resources.StringTable.LookupString1556());primaryOffset=-1;
}else
this.AddTextEntry(Resources.StringTable.LookupString1557());
}
else
if(parts[1]==Resources.StringTable.LookupString1558()){
if(primaryOffset>-1){
// This finds the closest block of the selected anchor within 1500 units, after setting the block's
// Y to 0. The cursor jumps to it, and activeField takes its cluster id.
activeField=-1;selectedIndex=-1;float bestDistance=1500f;Vector3 position=new Vector3(0f);
for(short k=0;k<blocks.Count();k++)
{
Block block=blocks[(int)k];
if(block.AnchorId==anchors3[(int)primaryOffset].Id)
{
Vector3 flat=block.Position;flat.Y=0f;
float distance=Vector3.Distance(scene.Camera.editor_poziceKurzoru,flat);
if(distance<bestDistance)
{
activeField=block.ClusterId;selectedIndex=k;bestDistance=distance;
position=block.Position;
}
}
}
// When no block is in range, both messages are shown, because activeField is still -1. A block
// that was found but has ClusterId -1 triggers only the second message.
if(selectedIndex==-1)
this.AddTextEntry(Resources.StringTable.LookupString1559());
else
scene.Camera.editor_poziceKurzoru=position;
if(activeField==-1)
this.AddTextEntry(Resources.StringTable.LookupString1560());}else
this.AddTextEntry(Resources.StringTable.LookupString1336());
}
else
if(parts[1]==Resources.StringTable.LookupString1561()){if(primaryOffset>-1)currentSort=Option.Moving;else
this.AddTextEntry(Resources.StringTable.LookupString1336());}
else
if(parts[1]==Resources.StringTable.LookupString1562()){
if(selectedIndex>-1){
// The block is removed by the list index kept in selectedIndex by the nearest-block pick above.
blocks.RemoveAt(selectedIndex);selectedIndex=-1;
}
}
else
if(parts[1]==Resources.StringTable.LookupString1563()){if(primaryOffset>-1){ushort maxId=0;
for(int i=0;i<clusters.Count();i++){Cluster cluster=clusters[i];if(cluster.Id>maxId)maxId=cluster.Id;}
Cluster created=new Cluster();maxId+=1;created.Id=maxId;created.AnchorId=anchors3[(int)primaryOffset].Id;
created.Pattern=Resources.StringTable.Text48();
created.Title=Resources.StringTable.LookupString1564()+maxId;created.Position=scene.Camera.editor_poziceKurzoru;created.Position.Y=this.GetHeightAt(created.Position,true);created.Heading=brushScale.Y;
clusters.Add(created);activeField=(short)maxId;this.AddTextEntry(Resources.StringTable.LookupString1565()+maxId+Resources.StringTable.LookupString1566());
// The new cluster becomes activeField. LookupString1333 is then issued with the default arguments.
this.ProcessCommand(Resources.StringTable.LookupString1333());}else
this.AddTextEntry(Resources.StringTable.LookupString1336());
}else
if(parts[1]==Resources.StringTable.LookupString1516()){
// The cluster id comes from parts[2], and only the first cluster with that id is removed. Its
// blocks are kept, with ClusterId set to -1.
activeField=Convert.ToInt16(parts[2]);
for(int i=clusters.Count-1;i>=0;i--){Cluster cluster=clusters[i];if(cluster.Id==activeField){clusters.RemoveAt(i);break;}}
for(int j=0;j<blocks.Count;j++){Block block=blocks[j];if(block.ClusterId==activeField){block.ClusterId=-1;blocks[j]=block;}}activeField=-1;
this.AddTextEntry(Resources.StringTable.LookupString1567());this.ProcessCommand(Resources.StringTable.LookupString1333());
}else
if(parts[1]==Resources.StringTable.LookupString1568()){
if(primaryOffset>-1){
// RemoveWidget returns where widget 7 was, so the rebuilt panel opens at the same place. A first
// pass counts the anchor's clusters to size the five per-row string arrays.
Vector2 location=this.RemoveWidget(7);string markup=Resources.StringTable.Text48();int top=30;
markup+=Resources.StringTable.LookupString1569();markup+=Resources.StringTable.LookupString1570()+Resources.StringTable.LookupString1571();markup+=Resources.StringTable.LookupString1572()+Resources.StringTable.LookupString1573();markup+=Resources.StringTable.LookupString1574();
int count=0;
for(int i=0;i<clusters.Count;i++){
Cluster cluster=clusters[i];if(cluster.AnchorId==anchors3[(int)primaryOffset].Id)count++;
}
captions=new string[count];hints=new string[count];editTexts=new string[count];extraTexts=new string[count];errors=new string[count];
count=0;
// Rows start at top 30 and are 27 pixels apart. Button ids start at the current button count plus
// 1100 and advance by 5 for each row.
ushort blockCount=0;int buttonId=buttons.Count+1100;
for(int j=0;j<clusters.Count;j++){
Cluster cluster=clusters[j];if(cluster.AnchorId==anchors3[(int)primaryOffset].Id){
blockCount=0;for(int k=0;k<blocks.Count;k++){Block block=blocks[k];if(block.ClusterId==cluster.Id)blockCount++;}
short total=0;
if(cluster.Pattern!=Resources.StringTable.Text48()){
// The total adds up the absolute leading numbers of the pattern's ':' tokens. It skips a few table
// tokens and any token starting with 'a' to 'd'. A token with a comma adds its first part, and an
// all-digit token adds its own value. For example, "4:2,7" gives 4 + 2 = 6.
string[] tokens=cluster.Pattern.Split(new char[]{':'});foreach(string token in tokens){
if(token!=Resources.StringTable.Text48()&&token!=Resources.StringTable.LookupString1575()&&token!=Resources.StringTable.LookupString1576()&&token!=Resources.StringTable.Text249()&&token!=Resources.StringTable.LookupString1331()&&token[0]!='a'&&token[0]!='b'&&token[0]!='c'&&token[0]!='d')
{
string digits=token.Replace(Resources.StringTable.Text249(),Resources.StringTable.Text48());
if(token.Contains(','))
{
string[] pair=token.Split(new char[]{','});total+=(short)Math.Abs(Convert.ToInt16(pair[0]));
}
else
if(tokens[0]!=Resources.StringTable.Text48()&&digits.All(char.IsDigit))
total+=(short)Math.Abs(Convert.ToInt16(token));
}
}
}
markup+=Resources.StringTable.LookupString1577()+count+Resources.StringTable.LookupString1499()+top;
markup+=Resources.StringTable.LookupString1578()+count+Resources.StringTable.LookupString1579()+top;markup+=Resources.StringTable.LookupString1580()+count+Resources.StringTable.LookupString1581()+top;
markup+=Resources.StringTable.LookupString1582()+count+Resources.StringTable.LookupString1583()+top;
markup+=Resources.StringTable.LookupString1584()+count+Resources.StringTable.LookupString1585()+top;markup+=Resources.StringTable.LookupString1505()+buttonId+2+Resources.StringTable.LookupString1586()+
cluster.Id+Resources.StringTable.LookupString1587()+top+Resources.StringTable.LookupString1508();markup+=Resources.StringTable.LookupString1505()+buttonId+Resources.StringTable.LookupString1588()+cluster.Id+
Resources.StringTable.LookupString1589()+top+Resources.StringTable.LookupString1508();markup+=Resources.StringTable.LookupString1505()+buttonId+1+Resources.StringTable.LookupString1590()+cluster.Id+
Resources.StringTable.LookupString1591()+top+Resources.StringTable.LookupString1508();markup+=Resources.StringTable.LookupString1505()+buttonId+3+Resources.StringTable.LookupString1592()+cluster.Id+
Resources.StringTable.LookupString1593()+top+Resources.StringTable.LookupString1508();markup+=Resources.StringTable.LookupString1505()+buttonId+4+Resources.StringTable.LookupString1594()+cluster.Id+
Resources.StringTable.LookupString1595()+top+Resources.StringTable.LookupString1508();
// A title wider than 90 pixels first loses its last four characters. Characters are then removed
// one at a time until the title plus the LookupString1596 suffix fits.
float width=font.MeasureString(cluster.Title).X;
if(width>90){string shortened=cluster.Title.Remove(cluster.Title.Length-4,4);
while(width>90){
width=font.MeasureString(shortened+Resources.StringTable.LookupString1596()).X;
if(width>90)shortened=shortened.Remove(shortened.Length-1,1);
}
hints[count]=shortened+Resources.StringTable.LookupString1596();
}
else
hints[count]=cluster.Title;
// The error text is prefixed with Text404 when the total is below 10, then shows the total
// followed by LookupString1537.
captions[count]=cluster.Id.ToString();editTexts[count]=cluster.Pattern;extraTexts[count]=blockCount.ToString();errors[count]=((total<10)?Resources.StringTable.Text404():Resources.StringTable.Text48())+total+Resources.StringTable.LookupString1537();
top+=27;buttonId+=5;
count++;
}
}
// One extra row is counted for the header line. For example, three clusters give a count of 4 and
// a widget height of 4 × 27 + 3 = 111.
count++;
this.AddWidget(500,count*27+3,Resources.StringTable.LookupString1597(),false,markup,(int)location.X,(int)location.Y,7);
this.SetToggleState(7,true);
}else
this.AddTextEntry(Resources.StringTable.LookupString1336());
}
else
if(parts[1]==Resources.StringTable.LookupString1598()){
if(primaryOffset>-1)this.SetToggleState(5,true);else
this.AddTextEntry(Resources.StringTable.LookupString1336());
}else
if(parts[1]==Resources.StringTable.LookupString1599()||parts[1]==Resources.StringTable.LookupString1600()||
parts[1]==Resources.StringTable.LookupString1601()||parts[1]==Resources.StringTable.LookupString1602()){
if(primaryOffset>-1){
Anchor2 anchor=anchors3[(int)primaryOffset];
if(parts[1]==Resources.StringTable.LookupString1599()){Anchor2 target=anchor;target.StartHour-=1;
}else
if(parts[1]==Resources.StringTable.LookupString1600()){Anchor2 target=anchor;target.StartHour+=1;
}else
if(parts[1]==Resources.StringTable.LookupString1601()){Anchor2 target=anchor;target.EndHour-=1;
}else
if(parts[1]==Resources.StringTable.LookupString1602()){Anchor2 target=anchor;target.EndHour+=1;
}if(anchor.StartHour==ushort.MaxValue)anchor.StartHour=23;if(anchor.StartHour>23)anchor.StartHour=0;if(anchor.EndHour==ushort.MaxValue)anchor.EndHour=23;if(anchor.EndHour>23)anchor.EndHour=0;anchors3[(int)primaryOffset]=anchor;}else
this.AddTextEntry(Resources.StringTable.LookupString1336());
}else
if(parts[1]==Resources.StringTable.LookupString1603()){
}
else
if(parts[1]==Resources.StringTable.LookupString1604()){if(activeField>-1)this.SetToggleState(6,true);
else
this.AddTextEntry(Resources.StringTable.LookupString1605());}else
if(parts[1]==Resources.StringTable.LookupString1515())activeField=Convert.ToInt16(parts[2]);
else
if(parts[1]==Resources.StringTable.LookupString1606()&&currentSort==Option.Picking){activeField=Convert.ToInt16(parts[2]);
for(short k=0;k<clusters.Count;k++){
if(clusters[(int)k].Id==activeField){
targetOffset=k;break;}}
}
else
if(parts[1]==Resources.StringTable.LookupString1607()){
// Typing starts on the pattern of the cluster with that id. caretVisible makes the next command
// commit the edit through MeasureRouteCost at the top of this method.
isLoaded=false;pageSize=0;
activeField=Convert.ToInt16(parts[2]);
for(int i=0;i<clusters.Count;i++){
Cluster cluster=clusters[i];
if(cluster.Id==activeField)this.BeginTyping(cluster.Pattern);
}
caretVisible=true;
}
else
if(parts[1]==Resources.StringTable.LookupString1608()){
// The same command toggles the state. When loaded it unloads. Otherwise it prepares each of the
// selected anchor's clusters from the first token of its pattern.
if(primaryOffset>-1){if(isLoaded){isLoaded=false;pageSize=0;}
else{
bool complete=true;
for(int i=0;i<clusters.Count;i++){
Cluster cluster=clusters[i];if(cluster.AnchorId==anchors3[(int)primaryOffset].Id){
if(cluster.Pattern==Resources.StringTable.Text48())complete=false;else{
// A first token of "v,w" gives the value v and the variant w. An empty token gives -10, and a
// plain number gives that number. Steps is the absolute value, so -10 gives 10 steps.
string[] tokens=cluster.Pattern.Split(new char[]{':'});short value=0;short variant=0;if(tokens[0].Contains(',')){
string[] pair=tokens[0].Split(new char[]{','});value=Convert.ToInt16(pair[0]);variant=Convert.ToInt16(pair[1]);
}else
if(tokens[0]==Resources.StringTable.Text48())value=-10;else
value=Convert.ToInt16(tokens[0]);
cluster.Progress=0;cluster.Steps=(ushort)Math.Abs(value);cluster.Value=value;
// For example, a value of 5 gives phase 0, a value of 3 gives phase 1, and a value of 2 or an
// empty token (-10) gives phase 2. ApplyVariant receives the same phase as the cluster.
if(value<3){
cluster.Phase=2;this.ApplyVariant(cluster.Id,2,variant);
}else
if(value==3){
cluster.Phase=1;this.ApplyVariant(cluster.Id,1,variant);
}else
if(value==-2){
cluster.Phase=3;this.ApplyVariant(cluster.Id,3,variant);
}else
{
cluster.Phase=0;
this.ApplyVariant(cluster.Id,0,variant);
}
}
clusters[i]=cluster;
}
}
// A cluster with an empty pattern marks the set as incomplete, but the other clusters are still
// prepared. isLoaded becomes true only when every cluster of the anchor has a pattern.
if(complete)isLoaded=true;else
this.AddTextEntry(Resources.StringTable.LookupString1609());}
}else
this.AddTextEntry(Resources.StringTable.LookupString1610());
}
else
if(parts[1]==Resources.StringTable.LookupString1611()){
// This unassigns every block of the cluster given in parts[2] but keeps the cluster itself, unlike
// the delete command above.
for(int i=0;i<blocks.Count;i++){Block block=blocks[i];
if(block.ClusterId==Convert.ToInt16(parts[2])){block.ClusterId=-1;blocks[i]=block;}
}
this.ProcessCommand(Resources.StringTable.LookupString1333());this.AddTextEntry(Resources.StringTable.LookupString1612());
}
else
if(parts[1]==Resources.StringTable.LookupString1613()){
if(primaryOffset>-1){
if(anchors3[(int)primaryOffset].Level>0){
Anchor2 target=anchors3[(int)primaryOffset];target.Level-=1;
}}else
this.AddTextEntry(Resources.StringTable.LookupString1610());
}else
if(parts[1]==Resources.StringTable.LookupString1614()){
if(primaryOffset>-1){if(anchors3[(int)primaryOffset].Level<4){Anchor2 target=anchors3[(int)primaryOffset];
target.Level+=1;
}}else
this.AddTextEntry(Resources.StringTable.LookupString1610());
}else
if(parts[1]==Resources.StringTable.LookupString1615()){
if(primaryOffset>-1){
// The annotation panel is built like the cluster panel. It uses widget 8, is 569 wide, and its
// button ids start at the button count plus 1200.
Vector2 location=this.RemoveWidget(8);string markup=Resources.StringTable.Text48();int top=30;
markup+=Resources.StringTable.LookupString1616()+Resources.StringTable.LookupString1617()+Resources.StringTable.LookupString1618();markup+=Resources.StringTable.LookupString1619()+Resources.StringTable.LookupString1620()+Resources.StringTable.LookupString1621();markup+=Resources.StringTable.LookupString1622()+Resources.StringTable.LookupString1623()+Resources.StringTable.LookupString1624();markup+=Resources.StringTable.LookupString1625();
int count=0;
int buttonId=buttons.Count+1200;
for(int i=0;i<annotations.Count;i++){
Annotation annotation=annotations[i];if(annotation.AnchorId==anchors3[(int)primaryOffset].Id){
string kindName=Resources.StringTable.Text48();
// Kinds 0 to 5 have labels. Any other kind keeps the Text48 label.
switch(annotation.Kind)
{
case 0:
kindName=Resources.StringTable.LookupString900();
break;case 1:
kindName=Resources.StringTable.LookupString1326();break;
case 2:
kindName=Resources.StringTable.LookupString1327();
break;case 3:
kindName=Resources.StringTable.LookupString1328();
break;
case 4:
kindName=Resources.StringTable.LookupString1626();
break;
case 5:
kindName=Resources.StringTable.LookupString1627();
break;}
markup+=Resources.StringTable.LookupString1444()+
annotation.Number+Resources.StringTable.LookupString1499()+top+Resources.StringTable.LookupString1444()+kindName+Resources.StringTable.LookupString1628()+top+
Resources.StringTable.LookupString1444()+annotation.TargetId+Resources.StringTable.LookupString1629()+top+Resources.StringTable.LookupString1444()+annotation.TargetSubId+Resources.StringTable.LookupString1630()+top+
Resources.StringTable.LookupString1631()+annotation.FirstText+Resources.StringTable.LookupString1632()+top+Resources.StringTable.LookupString1633()+annotation.SecondText+Resources.StringTable.LookupString1634()+top+
Resources.StringTable.LookupString1635()+annotation.ThirdText+Resources.StringTable.LookupString1636()+top+
Resources.StringTable.LookupString1637()+annotation.FourthText+Resources.StringTable.LookupString1638()+top+
Resources.StringTable.LookupString1505()+buttonId+2+Resources.StringTable.LookupString1639()+i+Resources.StringTable.LookupString1512()+top+Resources.StringTable.LookupString1508()+
Resources.StringTable.LookupString1505()+buttonId+Resources.StringTable.LookupString1640()+i+Resources.StringTable.LookupString1510()+top+Resources.StringTable.LookupString1508()+
Resources.StringTable.LookupString1505()+buttonId+1+Resources.StringTable.LookupString1641()+i+Resources.StringTable.LookupString1642()+top+Resources.StringTable.LookupString1508()+
Resources.StringTable.LookupString1505()+buttonId+3+Resources.StringTable.LookupString1643()+i+Resources.StringTable.LookupString1644()+top+Resources.StringTable.LookupString1508()+
Resources.StringTable.LookupString1505()+buttonId+4+Resources.StringTable.LookupString1645()+i+Resources.StringTable.LookupString1646()+top+Resources.StringTable.LookupString1508();
top+=27;buttonId+=5;
count++;
}
}
count++;
this.AddWidget(569,count*27+3,Resources.StringTable.LookupString1190(),false,markup,(int)location.X,(int)location.Y,8);
this.SetToggleState(8,true);
}else
this.AddTextEntry(Resources.StringTable.LookupString1610());
}
else
if(parts[1]==Resources.StringTable.LookupString1517()){
// Removing an annotation shifts the indexes of those after it. The panel is therefore rebuilt at
// once through LookupString1334, and the selection and edit state are reset.
annotations.RemoveAt((int)Convert.ToInt16(parts[2]));activeItem=-1;editMode=0;
this.ProcessCommand(Resources.StringTable.LookupString1334());
}else
if(parts[1]==Resources.StringTable.LookupString1647())activeItem=Convert.ToInt16(parts[2]);else
if(parts[1]==Resources.StringTable.LookupString1648()){activeItem=Convert.ToInt16(parts[2]);currentSort=Option.Linking;
Annotation annotation=annotations[(int)activeItem];
// Kinds 0 to 3 reload railNodes as link candidates only when rail data has not been loaded by
// LoadTrack. Kinds 4 and 5 always pass this test. The else chain that follows belongs to the inner
// if.
if(!hasQueuedChanges||annotation.Kind>3)
if(annotation.Kind==0){railNodes.Clear();
// Kind 0 candidates are rail records within 12000 units of the cursor, placed 10 units above the
// terrain. Only their id, position and heading are filled.
string data=this.LoadRouteData(Resources.StringTable.LookupString1531());data=data.Replace(Resources.StringTable.GetString528(),Resources.StringTable.Text48());string[] records=data.Split(new char[]{'|'});for(int i=0;i<records.Length;i++){
string record=records[i];
if(record!=Resources.StringTable.Text48()){string[] fields=record.Split(new char[]{'/'});Vector3 position=new Vector3(Convert.ToInt32(fields[2]),0,Convert.ToInt32(fields[4]));
if(Vector3.Distance(scene.Camera.editor_poziceKurzoru,position)<12000f){Obstacle node=new Obstacle();node.Id=Convert.ToInt16(fields[0]);
node.Position=position;node.Position.Y=this.GetHeightAt(node.Position,true)+10f;node.Heading=Convert.ToSingle(fields[5]);railNodes.Add(node);}}}
}else
if(annotation.Kind==1){
// Kind 1 reads the first '|' section of the GetString602 data. It keeps lines whose first field
// starts with a digit and lie within 8000 units, and raises the stored Y by the terrain height
// plus 10.
railNodes.Clear();string[] sections=this.LoadRouteData(Resources.StringTable.GetString602()).Split(new char[]{'|'});string[] lines=sections[0].Split(new char[]{'\n'});
foreach(string line in lines){
if(line!=Resources.StringTable.Text48()){
string[] fields=line.Split(new char[]{'/'});
if(char.IsNumber(fields[0][0])){
Vector3 position=new Vector3(Convert.ToSingle(fields[2]),Convert.ToSingle(fields[3]),Convert.ToSingle(fields[4]));
if(Vector3.Distance(scene.Camera.editor_poziceKurzoru,position)<8000f){
Obstacle node=new Obstacle();
node.Id=Convert.ToUInt16(fields[0]);
node.Position=position;node.Position.Y+=this.GetHeightAt(node.Position,true)+10f;node.Heading=Convert.ToSingle(fields[6]);railNodes.Add(node);
}}
}
}
}else
if(annotation.Kind==2){
railNodes.Clear();string[] sections=this.LoadRouteData(Resources.StringTable.GetString602()).Split(new char[]{'|'});
string[] lines=sections[0].Split(new char[]{'\n'});foreach(string line in lines){
if(line!=Resources.StringTable.Text48()){
string[] fields=line.Split(new char[]{'/'});
// Kind 2 keeps GetString602 lines of type Text391 whose field 10 equals Text404 and that lie
// within 4000 units. Field 17 gives the id and field 16 the heading. Kind 3 uses the same filter.
if(fields[0]==Resources.StringTable.Text391())
{
if(fields[10]==Resources.StringTable.Text404())
{
Vector3 position=new Vector3(Convert.ToSingle(fields[4]),0,Convert.ToSingle(fields[6]));
if(Vector3.Distance(scene.Camera.editor_poziceKurzoru,position)<4000f&&fields[10]==Resources.StringTable.Text404()){Obstacle node=new Obstacle();node.Id=Convert.ToUInt16(fields[17]);
node.Position=position;node.Position.Y+=this.GetHeightAt(node.Position,true)+10f;node.Heading=Convert.ToSingle(fields[16]);railNodes.Add(node);}
}
}
}
}
}else
if(annotation.Kind==3){
railNodes.Clear();string[] sections=this.LoadRouteData(Resources.StringTable.GetString602()).Split(new char[]{'|'});
string[] lines=sections[0].Split(new char[]{'\n'});foreach(string line in lines){
if(line!=Resources.StringTable.Text48()){
string[] fields=line.Split(new char[]{'/'});
if(fields[0]==Resources.StringTable.Text391())
{
if(fields[10]==Resources.StringTable.Text404())
{
Vector3 position=new Vector3(Convert.ToSingle(fields[4]),0,Convert.ToSingle(fields[6]));
if(Vector3.Distance(scene.Camera.editor_poziceKurzoru,position)<4000f){
Obstacle node=new Obstacle();
node.Id=Convert.ToUInt16(fields[17]);
node.Position=position;node.Position.Y+=this.GetHeightAt(node.Position,true)+10f;node.Heading=Convert.ToSingle(fields[16]);railNodes.Add(node);
}
}
}
}
}
}else
if(annotation.Kind==4){currentSort=Option.Finished;
this.AddTextEntry(Resources.StringTable.LookupString1649());
}else
if(annotation.Kind==5){selectedPosition=terrain.FindNearestSection(scene.Camera.editor_poziceKurzoru,2);
annotations[(int)activeItem].TargetId=(short)selectedPosition.Y;selectedPosition.Y=cameraController.GetHeightAt(selectedPosition,true);currentSort=Option.Idle;
this.ProcessCommand(Resources.StringTable.LookupString1334());
}
// The pick-a-target message is shown for kinds 0 to 3 even when no candidates were reloaded.
if(annotation.Kind<4)
this.AddTextEntry(Resources.StringTable.LookupString1650());
}
else
if(parts[1]==Resources.StringTable.LookupString1651()){isLoaded=false;pageSize=0;activeItem=Convert.ToInt16(parts[2]);
// Each press moves to the next of the four text fields, cycling 1, 2, 3, 4 and back to 1. From 0
// it starts at 1. The caret is placed at the end of the chosen field's text.
if(editMode==0||editMode==4)editMode=1;else
if(editMode==1)editMode=2;else
if(editMode==2)editMode=3;else
if(editMode==3)editMode=4;
Annotation annotation=annotations[(int)activeItem];
if(editMode==1)caretPosition=Convert.ToUInt16(annotation.FirstText.Length);else
if(editMode==2)caretPosition=Convert.ToUInt16(annotation.SecondText.Length);else
if(editMode==3)caretPosition=Convert.ToUInt16(annotation.ThirdText.Length);else
if(editMode==4)caretPosition=Convert.ToUInt16(annotation.FourthText.Length);
}
else
if(parts[1]==Resources.StringTable.LookupString1652()){
// This clears both the target id and the sub-id of the annotation at list index parts[2].
activeItem=Convert.ToInt16(parts[2]);Annotation annotation=annotations[(int)activeItem];annotation.TargetId=-1;annotation.TargetSubId=-1;annotations[(int)activeItem]=annotation;
}
else
if(parts[1]==Resources.StringTable.LookupString1653()){
// Unlike cluster ids, annotation numbers are counted per anchor. The new number is one above the
// highest number among the selected anchor's annotations, so the first one gets 1.
if(primaryOffset>-1){ushort maxNumber=0;for(int i=0;i<annotations.Count;i++){Annotation annotation=annotations[i];
if(annotation.AnchorId==anchors3[(int)primaryOffset].Id&&annotation.Number>maxNumber)maxNumber=annotation.Number;
}
maxNumber+=1;Annotation created=new Annotation();created.AnchorId=anchors3[(int)primaryOffset].Id;created.Number=maxNumber;created.Kind=0;created.TargetId=-1;created.TargetSubId=-1;
created.FirstText=Resources.StringTable.Text48();created.SecondText=Resources.StringTable.Text48();created.ThirdText=Resources.StringTable.Text48();created.FourthText=Resources.StringTable.Text48();
// The panel is rebuilt before activeItem points at the new annotation, so the rebuild still sees
// the previous activeItem.
annotations.Add(created);this.ProcessCommand(Resources.StringTable.LookupString1334());activeItem=(short)(annotations.Count()-1);
}
}
else
if(parts[1]==Resources.StringTable.LookupString1654()){
if(activeItem>-1){
// Kind changes need an annotation to be selected. Kinds stay within 0..5, and reaching kind 4
// places the annotation at the cursor with a radius of 160.
if(annotations[(int)activeItem].Kind>0){
Annotation annotation=annotations[(int)activeItem];annotation.Kind-=1;
}
}else
this.AddTextEntry(Resources.StringTable.LookupString1655());
}
else
if(parts[1]==Resources.StringTable.LookupString1656()){
if(activeItem>-1){if(annotations[(int)activeItem].Kind<5){
Annotation annotation=annotations[(int)activeItem];annotation.Kind+=1;if(annotations[(int)activeItem].Kind==4){annotations[(int)activeItem].Position=scene.Camera.editor_poziceKurzoru;annotations[(int)activeItem].Radius=160f;}
}}else
this.AddTextEntry(Resources.StringTable.LookupString1655());
}
else
if(parts[1]==Resources.StringTable.LookupString1657()){
// This clears the five anchor points, switches the tool to CameraMode.Mode3 and restarts at cell
// 0.
for(ushort i=0;i<5;i++)
anchors[(int)i]=Vector3.Zero;currentTool=CameraMode.Mode3;firstCell=0;
}else
if(parts[1]==Resources.StringTable.LookupString1658())currentTool=CameraMode.Mode4;else
if(parts[1]==Resources.StringTable.LookupString1659()){
// The new number is the smallest number from 0 up not already used by a crossing of the same kind.
// With kind 2 numbers 0, 1 and 3 it picks 2.
ushort number=0;ushort kind=Convert.ToUInt16(parts[2]);bool searching=true;bool taken=false;
while(searching){
taken=false;
for(int i=0;i<cameras.Count();i++){Crossing crossing=cameras[i];if(crossing.Number==number&&crossing.Kind==kind){taken=true;break;}}
if(taken)number+=1;else
searching=false;
}Crossing created=new Crossing();created.Length=10;created.Width=10;created.Model=Resources.StringTable.LookupString1660();created.Number=number;
created.Name=Resources.StringTable.LookupString1661();created.SearchName=Resources.StringTable.LookupString1662();
created.Enabled=false;created.Note=Resources.StringTable.LookupString1663();
// The end is placed 1000 units along X and 120 back along Z from the cursor. The corner is placed
// at +1000 X and -140 Z, and the handle at -140 Z. For kind 2, Start.X is replaced with the first
// height sample, matching the numbered load layout.
created.Start=scene.Camera.editor_poziceKurzoru;created.End=created.Start;created.End.X+=1000f;created.End.Z-=120f;created.Corner.X=scene.Camera.editor_poziceKurzoru.X+1000f;
created.Corner.Z=scene.Camera.editor_poziceKurzoru.Z-140f;created.Handle.X=scene.Camera.editor_poziceKurzoru.X;created.Handle.Z=scene.Camera.editor_poziceKurzoru.Z-140f;created.Kind=kind;created.Variant=1;if(kind==2)created.Start.X=this.CreateHeightSamples(created.Start)[0];cameras.Add(created);
// The new crossing becomes channelTarget and its name fills the footer.
channelTarget=cameras.Count()-1;footerText=created.Name;this.BuildInfoText();
}else
if(parts[1]==Resources.StringTable.LookupString1664()){lastCell=1;this.BeginTyping(cameras[channelTarget].Name);}else
if(parts[1]==Resources.StringTable.LookupString1520()){
channelTarget=Convert.ToInt16(parts[2]);isHighlighted=true;this.BuildInfoText();
}else
if(parts[1]==Resources.StringTable.LookupString1665()){
channelTarget=Convert.ToInt16(parts[2]);scene.Camera.editor_poziceKurzoru=cameras[channelTarget].Handle;selectedIndices[0]=0;
}else
if(parts[1]==Resources.StringTable.LookupString1519()){
// The crossing is removed by list index. channelTarget is cleared because the indexes after it
// shift.
channelTarget=Convert.ToInt16(parts[2]);cameras.RemoveAt(channelTarget);channelTarget=-1;this.BuildInfoText();
}
else if(parts[1]==Resources.StringTable.LookupString1666())
{channelTarget=-1;
isHighlighted=false;footerText=Resources.StringTable.Text48();this.BuildInfoText();
this.BuildInfoText();
}
else
if(parts[1]==Resources.StringTable.LookupString1667()){lastCell=2;this.BeginTyping(cameras[channelTarget].Model);}else
if(parts[1]==Resources.StringTable.LookupString1668()){lastCell=3;this.BeginTyping(cameras[channelTarget].Note);}else
if(parts[1]==Resources.StringTable.LookupString1669()){lastCell=4;footerText=Resources.StringTable.Text48();this.BeginTyping(footerText);this.BuildInfoText();}else
if(parts[1]==Resources.StringTable.LookupString1670()){
// Width and length move by 1 and are clamped to 1..100. Width 1 minus 1 gives 0, which clamps back
// to 1. A loaded value of 0 would wrap as a ushort to 65535 and clamp to 100.
Crossing crossing=cameras[channelTarget];crossing.Width-=1;crossing.Width=(ushort)MathHelper.Clamp((int)crossing.Width,1,100);cameras[channelTarget]=crossing;this.BuildInfoText();}else
if(parts[1]==Resources.StringTable.LookupString1671()){
Crossing crossing=cameras[channelTarget];crossing.Width+=1;crossing.Width=(ushort)MathHelper.Clamp((int)crossing.Width,1,100);cameras[channelTarget]=crossing;this.BuildInfoText();}else
if(parts[1]==Resources.StringTable.LookupString1672()){
Crossing crossing=cameras[channelTarget];crossing.Length-=1;crossing.Length=(ushort)MathHelper.Clamp((int)crossing.Length,1,100);cameras[channelTarget]=crossing;this.BuildInfoText();}else
if(parts[1]==Resources.StringTable.LookupString1673()){
Crossing crossing=cameras[channelTarget];crossing.Length+=1;crossing.Length=(ushort)MathHelper.Clamp((int)crossing.Length,1,100);cameras[channelTarget]=crossing;this.BuildInfoText();}else
if(parts[1]==Resources.StringTable.LookupString1674()){
Crossing crossing=cameras[channelTarget];crossing.Enabled=false;cameras[channelTarget]=crossing;this.BuildInfoText();}else
if(parts[1]==Resources.StringTable.LookupString1675()){
Crossing crossing=cameras[channelTarget];crossing.Enabled=true;cameras[channelTarget]=crossing;this.BuildInfoText();}else
if(parts[1]==Resources.StringTable.LookupString1676()){
// This selects the crossing whose handle is closest to the cursor within 1000 units. The cursor is
// moved onto that handle.
float bestDistance=1000;int bestIndex=-1;Vector3 position=Vector3.Zero;
for(int i=0;i<cameras.Count();i++){Crossing crossing=cameras[i];float distance=Vector3.Distance(scene.Camera.editor_poziceKurzoru,crossing.Handle);
if(distance<bestDistance){bestDistance=distance;bestIndex=i;position=crossing.Handle;}}
if(bestIndex>-1){channelTarget=bestIndex;scene.Camera.editor_poziceKurzoru=position;selectedIndices[0]=0;isHighlighted=true;this.BuildInfoText();}
}
else
if(parts[1]==Resources.StringTable.LookupString1677()){
// The value in parts[2] is added to Start.Y, which for numbered crossings holds a raw value rather
// than a terrain height.
Crossing crossing=cameras[channelTarget];crossing.Start.Y+=Convert.ToInt16(parts[2]);cameras[channelTarget]=crossing;this.BuildInfoText();}else
if(parts[1]==Resources.StringTable.LookupString1678()){
// Start.X is resampled from heights taken at the corner along the bearing from the corner to the
// handle.
Crossing crossing=cameras[channelTarget];float[] samples=this.CreateHeightSamples(crossing.Corner,global::Simulation2.GeometryUtil.ComputeBearing(crossing.Corner,crossing.Handle));crossing.Start.X=samples[0];cameras[channelTarget]=crossing;this.BuildInfoText();
}
else
if(parts[1]==Resources.StringTable.LookupString1679()){lastCell=5;this.BeginTyping(cameras[channelTarget].Start.X.ToString());}}
else
if(parts[0]==Resources.StringTable.GetString536()){
// The selection is cleared unless Flag1 is requested again while already active. Every Text94
// request adds a rail node before the filter is set.
if(currentFilter!=ChunkFlag.Flag1||parts[1]!=Resources.StringTable.Text94()){selectedIndices[0]=-1;selectedIndices[1]=-1;channelVolumes[0]=-1;channelVolumes[1]=-1;}
if(parts[1]==Resources.StringTable.Text94())this.AddRailNode();
if(parts[1]==Resources.StringTable.Text94())currentFilter=ChunkFlag.Flag1;else
if(parts[1]==Resources.StringTable.GetString529())currentFilter=ChunkFlag.Flag2;else
if(parts[1]==Resources.StringTable.GetString530())currentFilter=ChunkFlag.Flag4;else
if(parts[1]==Resources.StringTable.GetString531())currentFilter=ChunkFlag.Flag5;else
if(parts[1]==Resources.StringTable.GetString532())currentFilter=ChunkFlag.Flag6;else
if(parts[1]==Resources.StringTable.GetString533())currentFilter=ChunkFlag.Flag8;else
if(parts[1]==Resources.StringTable.GetString534())currentFilter=ChunkFlag.Flag7;else
if(parts[1]==Resources.StringTable.GetString535())currentFilter=ChunkFlag.Flag9;else
if(parts[1]==Resources.StringTable.GetString536())currentFilter=ChunkFlag.Flag3;else
if(parts[1]==Resources.StringTable.GetString537())currentFilter=ChunkFlag.Flag10;else
currentFilter=ChunkFlag.Flag0;
// After the filter changes, the editor is moved to the LoadTrack mode command unless it is already
// in that mode.
if(currentMode!=EditMode.LoadTrack)this.ProcessCommand(Resources.StringTable.LookupString899());}else
if(parts[0]==Resources.StringTable.GetString537()){
channelVolumes[0]=-1;channelVolumes[1]=-1;selectedIndex=-1;focusedIndex=-1;
// Channel and selection indexes are cleared, and the LookupString897 command is issued unless the
// editor is already in Cancel mode. A value not listed below leaves currentState unchanged.
if(currentMode!=EditMode.Cancel)this.ProcessCommand(Resources.StringTable.LookupString897());
if(parts[1]==Resources.StringTable.Text404())currentState=BrushState.Step0;else
if(parts[1]==Resources.StringTable.Text94())currentState=BrushState.Step2;else
if(parts[1]==Resources.StringTable.GetString529())currentState=BrushState.Step4;else
if(parts[1]==Resources.StringTable.GetString530())currentState=BrushState.Step5;else
if(parts[1]==Resources.StringTable.GetString531())currentState=BrushState.Step9;else
if(parts[1]==Resources.StringTable.GetString532())currentState=BrushState.Step11;else
if(parts[1]==Resources.StringTable.GetString533())currentState=BrushState.Step16;
}else
if(parts[0]==Resources.StringTable.LookupString1541()){
if(parts[1]==Resources.StringTable.Text404())currentSort=Option.Idle;else
if(parts[1]==Resources.StringTable.Text94())currentSort=Option.Moving;else
if(parts[1]==Resources.StringTable.GetString530())currentSort=Option.Linking;else
if(parts[1]==Resources.StringTable.GetString531())currentSort=Option.Focused;}else
if(parts[0]==Resources.StringTable.LookupString1544()){
// The Reload mode command is issued first if needed. Nothing else changes unless the slot holds
// items of kind 2.
if(currentMode!=EditMode.Reload)this.ProcessCommand(Resources.StringTable.LookupString895(),false,true);
ushort slot=Convert.ToUInt16(parts[1]);
ushort count=this.CountItemsOfKind(slot,2);
if(count>0){
firstSlot=slot;
if(parts.Count()==2){
// With no third part, currentLineIndex goes to the first door whose group is the slot. If no door
// matches, it stays 0.
currentLineIndex=0;for(ushort i=0;i<doors.Count;i++){EditorLink link=doors[(int)i];if(link.Group==firstSlot){currentLineIndex=i;break;}}
}
if(!(currentPhase==ChunkState.Stage11)){
// A model is added and the phase set to Stage8 only when the phase is not Stage11.
selectedIndex=-1;focusedIndex=-1;this.AddModel();currentPhase=ChunkState.Stage8;}
}
}
else
if(parts[0]==Resources.StringTable.LookupString1539()){
if(currentMode!=EditMode.Attachments)this.ProcessCommand(Resources.StringTable.LookupString893(),false,true);
ushort slot=Convert.ToUInt16(parts[1]);
ushort count=this.CountItemsOfKind(slot,3);
selectedIndex=-1;
// For a slot holding kind 3 items, the line index goes to the first brush setting in that
// category, and a brush stroke is stored for it.
if(count>0){firstSlot=slot;currentLineIndex=0;
currentView=HighlightMode.Brush;
for(ushort i=0;i<brushSettings.Count;i++){
BrushSetting setting=brushSettings[(int)i];
if(setting.Category==firstSlot){
currentLineIndex=i;this.StoreBrushStroke(true);break;}}
}
}
else
if(parts[0]==Resources.StringTable.LookupString1423()){
// Every value first ensures Bounds mode and clears the selection. The value then picks the brush
// step.
if(currentMode!=EditMode.Bounds)this.ProcessCommand(Resources.StringTable.LookupString910(),false,true);selectedIndex=-1;focusedIndex=-1;
if(parts[1]==Resources.StringTable.Text404())currentStep=BrushMode.Navigate;else
if(parts[1]==Resources.StringTable.Text94()){currentStep=BrushMode.Adjusting;this.ClampPanelPosition(true);}else
if(parts[1]==Resources.StringTable.GetString529()){selectedIndex=Convert.ToUInt16(parts[2]);
currentStep=BrushMode.Paint;}else
if(parts[1]==Resources.StringTable.GetString530()){selectedIndex=-1;currentStep=BrushMode.Creating;
}else
if(parts[1]==Resources.StringTable.GetString531()){
// The two stored corners lie 40 units from the cursor at headings 45 and 225, on opposite ends of
// a diagonal. The other two corners mix their X and Z values.
Bounds box=new Bounds();box.Corners=new Vector3[2];box.Corners[0]=global::Simulation2.GeometryUtil.MoveAlongHeading(scene.Camera.editor_poziceKurzoru,45f,40f);
box.Corners[1]=global::Simulation2.GeometryUtil.MoveAlongHeading(scene.Camera.editor_poziceKurzoru,225f,40f);Vector3[] corners=new Vector3[4];corners[0]=box.Corners[0];corners[1]=box.Corners[1];corners[2]=new Vector3(box.Corners[0].X,box.Corners[0].Y,box.Corners[1].Z);
// The box starts inverted, with a minimum of 5000000 and a maximum of -5000000, so the first
// ExpandBoundingBox call replaces both bounds. The new box is selected and placing begins.
corners[3]=new Vector3(box.Corners[1].X,box.Corners[0].Y,box.Corners[0].Z);box.Box=new BoundingBox(new Vector3(5000000),new Vector3(-5000000));for(ushort i=0;i<4;i++)global::Simulation2.GeometryUtil.ExpandBoundingBox(ref box.Box,corners[(int)i]);bounds.Add(box);selectedIndex=(short)(bounds.Count()-1);currentStep=BrushMode.Placing;
}
else
if(parts[1]==Resources.StringTable.GetString532())currentStep=BrushMode.Erasing;else
if(parts[1]==Resources.StringTable.GetString533())currentStep=BrushMode.Drawing;else
if(parts[1]==Resources.StringTable.GetString534()){
Vector3[] corners=new Vector3[4];float heading=45f;
// The water surface's four corners lie 100 units from the cursor at headings 45, 135, 225 and 315.
// They are raised 20 units, and the first corner's height sets the surface level.
for(int i=0;i<4;i++){corners[i]=global::Simulation2.GeometryUtil.MoveAlongHeading(scene.Camera.editor_poziceKurzoru,heading,100);corners[i].Y+=20;heading+=90;}WaterSurface water=new WaterSurface(graphicsDevice,content,scene,corners,0,corners[0].Y,0.002f,0.6f,0f);
itemList.Add(water);currentStep=BrushMode.Drawing;
}
}else
if(parts[0]==Resources.StringTable.LookupString1346()){
// Every value first ensures Select mode and clears the selection. Sign is the only layer that also
// posts three text entries.
if(currentMode!=EditMode.Select)this.ProcessCommand(Resources.StringTable.LookupString908(),false,true);
selectedIndex=-1;focusedIndex=-1;
if(parts[1]==Resources.StringTable.Text404())currentLayer=EditState.Platform;else
if(parts[1]==Resources.StringTable.Text94())currentLayer=EditState.Gate;else
if(parts[1]==Resources.StringTable.GetString529())currentLayer=EditState.Bridge;else
if(parts[1]==Resources.StringTable.GetString530())currentLayer=EditState.Wires;else
if(parts[1]==Resources.StringTable.GetString531())currentLayer=EditState.Ramp;else
if(parts[1]==Resources.StringTable.GetString532())
{
currentLayer=EditState.Sign;this.AddTextEntry(Resources.StringTable.LookupString1680());this.AddTextEntry(Resources.StringTable.LookupString1681());this.AddTextEntry(Resources.StringTable.LookupString1682());
}
}
}}}
