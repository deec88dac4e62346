namespace com.garvilin.Common.NN
{
}
