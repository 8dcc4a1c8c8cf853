// Gq is the DeviceGray colour space: the name that the appearance and content-writer code use for DeviceGrayColorSpace.
global using Gq = DeviceGrayColorSpace;
