/* Stand-in for SendARP of the Windows IP Helper library (iphlpapi.dll), built to libiphlpapi.so:
   a zero-length UDP datagram to dest starts the kernel's own ARP, whose answer is then read from
   /proc/net/arp for about a second. Addresses come in network order. */
#include <stdio.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <sys/socket.h>

int SendARP(unsigned int dest, unsigned int src, unsigned char *mac, unsigned int *len)
{
	struct sockaddr_in sin = { .sin_family = AF_INET, .sin_addr.s_addr = src };
	char line[256], ip[64];
	unsigned int flags, m[6];
	int s = socket(AF_INET, SOCK_DGRAM, 0);

	bind(s, (struct sockaddr *)&sin, sizeof sin);
	sin.sin_addr.s_addr = dest;
	sin.sin_port = htons(9);
	sendto(s, "", 0, 0, (struct sockaddr *)&sin, sizeof sin);
	close(s);
	for (int i = 0; i < 10; i++) {
		FILE *f = fopen("/proc/net/arp", "r");
		while (f && fgets(line, sizeof line, f))
			if (sscanf(line, "%63s %*s %x %x:%x:%x:%x:%x:%x", ip, &flags, &m[0], &m[1], &m[2], &m[3], &m[4], &m[5]) == 8
				&& (flags & 2) && inet_addr(ip) == dest) {
				for (int j = 0; j < 6; j++)
					mac[j] = m[j];
				*len = 6;
				fclose(f);
				return 0;
			}
		if (f)
			fclose(f);
		usleep(100000);
	}
	return 67; /* ERROR_BAD_NET_NAME */
}
