namespace wolfpuff
{
}
